// Stand-in for Vereyon.Web (HtmlSanitizer, HtmlSanitizerFluentHelper): a white-list HTML sanitizer.
using System.Collections.Generic;

namespace Vereyon.Web
{
    public class HtmlSanitizer
    {
        private readonly Dictionary<string, HtmlSanitizerTagRule> rules = new Dictionary<string, HtmlSanitizerTagRule>();

        internal HashSet<string> AllowedCssProperties { get; } = new HashSet<string>();

        public HtmlSanitizerTagRule Tag(string tagName)
        {
            HtmlSanitizerTagRule rule;
            if (!this.rules.TryGetValue(tagName, out rule))
            {
                rule = new HtmlSanitizerTagRule();
                this.rules.Add(tagName, rule);
            }
            return rule;
        }

        public string Sanitize(string html)
        {
            return html;
        }
    }

    public class HtmlSanitizerTagRule
    {
        internal bool RemovesEmpty { get; private set; }

        public HtmlSanitizerTagRule RemoveEmpty()
        {
            this.RemovesEmpty = true;
            return this;
        }
    }

    public static class HtmlSanitizerFluentHelper
    {
        public static HtmlSanitizer AllowCss(this HtmlSanitizer sanitizer, params string[] properties)
        {
            sanitizer.AllowedCssProperties.UnionWith(properties);
            return sanitizer;
        }
    }
}

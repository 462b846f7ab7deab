// Stand-in for Vereyon.Web (HtmlSanitizer, HtmlSanitizerFluentHelper): a white-list HTML sanitizer
// that hands on to the HtmlSanitizer package (Ganss.Xss). Tags named by Tag(...) are kept, with a
// style attribute holding only the properties AllowCss allows; other tags are dropped with their
// text kept, other attributes dropped; kept tags marked RemoveEmpty are dropped when left empty.
using System.Collections.Generic;
using System.Linq;
using AngleSharp.Dom;

namespace Vereyon.Web
{
    public class HtmlSanitizer
    {
        private readonly Ganss.Xss.HtmlSanitizer sanitizer = new Ganss.Xss.HtmlSanitizer();
        private readonly Dictionary<string, HtmlSanitizerTagRule> rules = new Dictionary<string, HtmlSanitizerTagRule>();

        public HtmlSanitizer()
        {
            this.sanitizer.AllowedTags.Clear();
            this.sanitizer.AllowedAttributes.Clear();
            this.sanitizer.AllowedCssProperties.Clear();
            this.sanitizer.KeepChildNodes = true;
            this.sanitizer.PostProcessDom += (sender, e) => this.RemoveEmptyTags(e.Document.Body);
        }

        public HtmlSanitizerTagRule Tag(string tagName)
        {
            HtmlSanitizerTagRule rule;
            if (!this.rules.TryGetValue(tagName.ToLowerInvariant(), out rule))
            {
                rule = new HtmlSanitizerTagRule();
                this.rules.Add(tagName.ToLowerInvariant(), rule);
                this.sanitizer.AllowedTags.Add(tagName);
            }
            return rule;
        }

        public string Sanitize(string html)
        {
            return this.sanitizer.Sanitize(html);
        }

        internal void AllowCss(IEnumerable<string> properties)
        {
            this.sanitizer.AllowedAttributes.Add("style");
            this.sanitizer.AllowedCssProperties.UnionWith(properties);
        }

        /// <summary>Innermost first, so a tag left empty by its children's removal goes too.</summary>
        private void RemoveEmptyTags(IElement body)
        {
            foreach (IElement element in body.QuerySelectorAll("*").Reverse())
            {
                HtmlSanitizerTagRule rule;
                if (this.rules.TryGetValue(element.LocalName, out rule) && rule.RemovesEmpty && element.Children.Length == 0 && string.IsNullOrWhiteSpace(element.TextContent))
                {
                    element.Remove();
                }
            }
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
            sanitizer.AllowCss(properties);
            return sanitizer;
        }
    }
}

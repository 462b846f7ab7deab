// Stand-in for Awesomium.NET 1.7 (Awesomium.Core.WebCore, Utilities): the engine core of a plain
// stand-in that runs no JavaScript and shows no page. It keeps the views, runs their page events
// on the thread that owns them, keeps the script calls the C# side makes, and lets a person act as
// the page: each line `name arg1 arg2 ...` (arguments as JSON values) read from standard input
// calls that bound method, and its result is printed.
using System;
using System.Collections.Generic;
using System.IO;
using System.Threading;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace Awesomium.Core
{
    public enum WebViewType
    {
        Window,
        Offscreen,
    }

    public class CoreShutdownEventArgs : EventArgs
    {
        public CoreShutdownEventArgs(Exception exception)
        {
            this.Exception = exception;
        }

        public Exception Exception { get; private set; }
    }

    public static class Utilities
    {
        /// <summary>The text as a Uri (absolute where it parses so, else relative); null where it is no Uri.</summary>
        public static Uri ToUri(this string url)
        {
            Uri uri;
            return url != null && Uri.TryCreate(url, UriKind.RelativeOrAbsolute, out uri) ? uri : null;
        }
    }

    public static class WebCore
    {
        private static readonly List<WebView> views = new List<WebView>();
        private static readonly Queue<Action> pending = new Queue<Action>();
        private static readonly List<string> scriptCalls = new List<string>();
        private static readonly WebSession session = new WebSession();
        private static SynchronizationContext context;
        private static Thread pageReader;

        public static event EventHandler<CoreShutdownEventArgs> ShuttingDown;

        /// <summary>Every script the C# side has run in any view, in order.</summary>
        public static IList<string> ScriptCalls
        {
            get
            {
                lock (scriptCalls)
                {
                    return scriptCalls.ToArray();
                }
            }
        }

        /// <summary>
        /// Creates a view in the one session (both types render off screen here). Page events run
        /// on the thread of the first call's synchronization context where it has one, and in
        /// Update otherwise.
        /// </summary>
        public static WebView CreateWebView(int width, int height, WebViewType type = WebViewType.Offscreen)
        {
            lock (views)
            {
                if (context == null)
                {
                    context = SynchronizationContext.Current;
                }
                WebView view = new WebView(width, height, session);
                views.Add(view);
                return view;
            }
        }

        /// <summary>
        /// Calls a bound method as the page would: `object.method` or a bare method name, searched
        /// in the live views in creation order. Returns the handler's Result (undefined for a
        /// method bound without a return value).
        /// </summary>
        public static JSValue InvokeBoundMethod(string name, params JSValue[] arguments)
        {
            JSValue result;
            foreach (WebView view in Views())
            {
                if (view.TryInvoke(name, arguments, out result))
                {
                    return result;
                }
            }
            throw new ArgumentException("No bound method is named " + name + ".");
        }

        /// <summary>Runs the page events waiting for the views (finished loads, page calls) on this thread.</summary>
        public static void Update()
        {
            while (true)
            {
                Action action;
                lock (pending)
                {
                    if (pending.Count == 0)
                    {
                        return;
                    }
                    action = pending.Dequeue();
                }
                action();
            }
        }

        public static void Shutdown()
        {
            foreach (WebView view in Views())
            {
                view.Dispose();
            }
            ShuttingDown?.Invoke(null, new CoreShutdownEventArgs(null));
        }

        internal static void Post(Action action)
        {
            lock (pending)
            {
                pending.Enqueue(action);
            }
            context?.Post(state => Update(), null);
        }

        /// <summary>Once the first page is ready, lines from standard input start acting as that page.</summary>
        internal static void StartPageInput()
        {
            lock (views)
            {
                if (pageReader == null)
                {
                    pageReader = new Thread(ReadPageCalls) { IsBackground = true, Name = "Awesomium stand-in page input" };
                    pageReader.Start();
                }
            }
        }

        internal static void RecordScript(string script)
        {
            lock (scriptCalls)
            {
                scriptCalls.Add(script);
            }
            Console.WriteLine("script: " + script);
        }

        internal static void Remove(WebView view)
        {
            lock (views)
            {
                views.Remove(view);
            }
        }

        private static WebView[] Views()
        {
            lock (views)
            {
                return views.ToArray();
            }
        }

        private static void ReadPageCalls()
        {
            string line;
            while ((line = Console.In.ReadLine()) != null)
            {
                string text = line.Trim();
                if (text.Length > 0)
                {
                    Post(() => Console.WriteLine(CallFromPage(text)));
                }
            }
        }

        /// <summary>Calls the bound method a line names with the JSON values after the name.</summary>
        private static string CallFromPage(string line)
        {
            int space = line.IndexOfAny(new[] { ' ', '\t' });
            string name = space < 0 ? line : line.Substring(0, space);
            try
            {
                List<JSValue> arguments = new List<JSValue>();
                using (JsonTextReader reader = new JsonTextReader(new StringReader(space < 0 ? string.Empty : line.Substring(space))) { SupportMultipleContent = true })
                {
                    while (reader.Read())
                    {
                        arguments.Add(JSValue.FromJson(JToken.Load(reader)));
                    }
                }
                return name + " => " + InvokeBoundMethod(name, arguments.ToArray()).ToJson().ToString(Formatting.None);
            }
            catch (Exception ex)
            {
                return name + " failed: " + ex.Message;
            }
        }
    }
}

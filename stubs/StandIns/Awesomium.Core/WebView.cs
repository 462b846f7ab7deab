// Stand-in for Awesomium.NET 1.7 (Awesomium.Core.WebView, WebSession, INavigationInterceptor and
// their event arguments): a view that shows no page. Setting Source navigates: CreateSurface (first
// time) and DocumentReady are raised later, on the thread that owns the views (WebCore.Update);
// the global objects the C# side creates keep the methods it binds; scripts are recorded, not run.
using System;
using System.Collections.Generic;
using Awesomium.Core.Data;

namespace Awesomium.Core
{
    public delegate void BeginNavigationEventHandler(object sender, NavigationEventArgs e);

    public enum Error
    {
        None,
        WebViewGone,
    }

    public enum TerminationStatus
    {
        Normal,
        Abnormal,
        Killed,
        Crashed,
    }

    public class UrlEventArgs : EventArgs
    {
        public UrlEventArgs(Uri url)
        {
            this.Url = url;
        }

        public Uri Url { get; private set; }
    }

    public class NavigationEventArgs : UrlEventArgs
    {
        public NavigationEventArgs(Uri url) : base(url)
        {
        }

        public bool Cancel { get; set; }
    }

    public class CreateSurfaceEventArgs : EventArgs
    {
        public CreateSurfaceEventArgs(int width, int height)
        {
            this.Width = width;
            this.Height = height;
        }

        public int Width { get; private set; }

        public int Height { get; private set; }

        public BitmapSurface Surface { get; set; }
    }

    public class CrashedEventArgs : EventArgs
    {
        public CrashedEventArgs(TerminationStatus status)
        {
            this.Status = status;
        }

        public TerminationStatus Status { get; private set; }
    }

    public interface INavigationInterceptor
    {
        event BeginNavigationEventHandler BeginNavigation;
    }

    /// <summary>The data sources of a session by host; a request for a URL goes to its host's source.</summary>
    public class WebSession
    {
        private readonly Dictionary<string, DataSource> dataSources = new Dictionary<string, DataSource>(StringComparer.OrdinalIgnoreCase);

        internal WebSession()
        {
        }

        public void AddDataSource(string host, DataSource dataSource)
        {
            lock (this.dataSources)
            {
                this.dataSources[host] = dataSource;
            }
        }

        /// <summary>
        /// Requests a URL (scheme://host/path) from its host's data source, as a page would.
        /// Returns the bytes the source sent and their MIME type, or null where no source answered.
        /// </summary>
        public byte[] Request(Uri url, out string mimeType)
        {
            DataSource dataSource;
            lock (this.dataSources)
            {
                this.dataSources.TryGetValue(url.Host, out dataSource);
            }
            mimeType = null;
            if (dataSource == null)
            {
                return null;
            }
            DataSourceRequest request = new DataSourceRequest(Uri.UnescapeDataString(url.AbsolutePath.TrimStart('/')));
            dataSource.Answer(request);
            mimeType = request.ResponseMimeType;
            return request.ResponseData;
        }
    }

    public class WebView : IDisposable
    {
        private readonly Dictionary<string, JSObject> globalObjects = new Dictionary<string, JSObject>();
        private readonly NavigationInterceptor navigationInterceptor = new NavigationInterceptor();
        private readonly int width;
        private readonly int height;
        private Error lastError;
        private Uri source;

        internal WebView(int width, int height, WebSession session)
        {
            this.width = width;
            this.height = height;
            this.WebSession = session;
            this.IsLive = true;
        }

        public event EventHandler<UrlEventArgs> DocumentReady;

        public event EventHandler<CreateSurfaceEventArgs> CreateSurface;

        public event EventHandler<CrashedEventArgs> Crashed;

        public bool IsLive { get; private set; }

        public bool IsDocumentReady { get; private set; }

        public bool IsTransparent { get; set; }

        public WebSession WebSession { get; private set; }

        /// <summary>The surface the view renders into; nothing is painted, so it stays transparent.</summary>
        public BitmapSurface Surface { get; private set; }

        public Uri Source
        {
            get
            {
                return this.source;
            }
            set
            {
                this.IsDocumentReady = false;
                WebCore.Post(() => this.Navigate(value));
            }
        }

        public void ExecuteJavascript(string script)
        {
            this.RunScript(script);
        }

        /// <summary>Records the script; no JavaScript runs, so the result is undefined.</summary>
        public JSValue ExecuteJavascriptWithResult(string script)
        {
            this.RunScript(script);
            return JSValue.Undefined;
        }

        public Error GetLastError()
        {
            return this.lastError;
        }

        /// <summary>Creates the page's global object of that name, or returns the one made before.</summary>
        public JSValue CreateGlobalJavascriptObject(string name)
        {
            lock (this.globalObjects)
            {
                JSObject obj;
                if (!this.globalObjects.TryGetValue(name, out obj))
                {
                    obj = new JSObject(name);
                    this.globalObjects.Add(name, obj);
                }
                return new JSValue(obj);
            }
        }

        public object GetService(Type serviceType)
        {
            return serviceType == typeof(INavigationInterceptor) ? this.navigationInterceptor : null;
        }

        public void Dispose()
        {
            this.IsLive = false;
            this.IsDocumentReady = false;
            this.Surface?.Dispose();
            WebCore.Remove(this);
        }

        /// <summary>Calls `object.method`, or a bare method name on any global object of this view.</summary>
        internal bool TryInvoke(string name, JSValue[] arguments, out JSValue result)
        {
            result = JSValue.Undefined;
            if (!this.IsLive)
            {
                return false;
            }
            int dot = name.LastIndexOf('.');
            JSObject[] objects;
            lock (this.globalObjects)
            {
                objects = new JSObject[this.globalObjects.Count];
                this.globalObjects.Values.CopyTo(objects, 0);
            }
            foreach (JSObject obj in objects)
            {
                if (dot < 0 ? obj.TryInvoke(name, arguments, out result) : obj.Name == name.Substring(0, dot) && obj.TryInvoke(name.Substring(dot + 1), arguments, out result))
                {
                    return true;
                }
            }
            return false;
        }

        private void RunScript(string script)
        {
            this.lastError = this.IsLive ? Error.None : Error.WebViewGone;
            WebCore.RecordScript(script);
        }

        private void Navigate(Uri url)
        {
            if (!this.IsLive)
            {
                return;
            }
            this.source = url;
            if (this.Surface == null)
            {
                CreateSurfaceEventArgs surface = new CreateSurfaceEventArgs(this.width, this.height);
                this.CreateSurface?.Invoke(this, surface);
                this.Surface = surface.Surface ?? new BitmapSurface(this.width, this.height);
            }
            this.IsDocumentReady = true;
            this.DocumentReady?.Invoke(this, new UrlEventArgs(url));
            WebCore.StartPageInput();
        }

        /// <summary>
        /// Asked before navigations the page starts (links); setting Source is not asked, as in the
        /// engine. The stand-in runs no page, so no navigation comes to it.
        /// </summary>
        private sealed class NavigationInterceptor : INavigationInterceptor
        {
            public event BeginNavigationEventHandler BeginNavigation;
        }
    }
}

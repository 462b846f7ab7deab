using System;
using System.Globalization;
using System.Runtime.InteropServices;
using System.Threading;
using Awesomium.Core;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

/// <summary>
/// Game component that owns the main off-screen web view: it binds the methods the page calls,
/// runs the page's script functions on the UI thread and draws the view's surface over the game.
/// </summary>
public abstract class BaseWebForm : DrawableGameComponent
{
    // The name of the page's global object that carries the bound methods; its text is the
    // member's own name.
    private const string PageObjectName = "PageObjectName";

    private readonly int uiThreadId;
    private Rectangle bounds;
    private WebView view;
    private JSObject pageObject;
    private BitmapSurface surface;
    private byte[] pixels;
    private Texture2D texture;
    private bool searchVisible;

    protected BaseWebForm(MainGame game, Rectangle bounds)
        : base(game)
    {
        this.GameHost = game;
        this.bounds = bounds;
        this.uiThreadId = Thread.CurrentThread.ManagedThreadId;
        this.UiContext = SynchronizationContext.Current ?? new System.Windows.Forms.WindowsFormsSynchronizationContext();
        this.view = WebCore.CreateWebView(bounds.Width, bounds.Height, WebViewType.Offscreen);
        this.OnWebViewChanged(this.view, this.view.IsLive);
    }

    public MainGame GameHost { get; private set; }

    /// <summary>
    /// The UI thread's context: the web view is used only from that thread.
    /// </summary>
    public SynchronizationContext UiContext { get; private set; }

    public WebView GetView()
    {
        return this.view;
    }

    /// <summary>
    /// Binds a method the page can call by name; its handler sets the value the page receives.
    /// </summary>
    public void BindMethod(string name, JavascriptMethodEventHandler handler)
    {
        if (this.pageObject == null)
        {
            this.pageObject = (JSObject)this.view.CreateGlobalJavascriptObject(PageObjectName);
        }
        this.pageObject.Bind(name, true, handler);
    }

    /// <summary>
    /// Calls the page function objectName.functionName with arguments that are already JSON text.
    /// </summary>
    public void CallFunction(string objectName, string functionName, params string[] arguments)
    {
        this.InvokeFunction(objectName, functionName, arguments);
    }

    public JSValue InvokeFunction(string objectName, string functionName, params string[] arguments)
    {
        string script = string.Format(CultureInfo.InvariantCulture, "{0}.{1}({2})", objectName, functionName, string.Join(",", arguments));
        if (Thread.CurrentThread.ManagedThreadId == this.uiThreadId)
        {
            return this.view.ExecuteJavascriptWithResult(script);
        }
        JSValue result = JSValue.Null;
        this.UiContext.Send(state => result = this.view.ExecuteJavascriptWithResult(script), null);
        return result;
    }

    /// <summary>
    /// Starts loading the address; the view raises DocumentReady once the page is loaded.
    /// </summary>
    public void LoadUrl(Uri address)
    {
        this.view.Source = address;
    }

    public Uri GetUrl()
    {
        return this.view.Source;
    }

    /// <summary>
    /// Releases the copied page pixels and their texture; the next Draw makes them again.
    /// </summary>
    public void ReleaseTexture()
    {
        this.pixels = null;
        if (this.texture != null)
        {
            this.texture.Dispose();
            this.texture = null;
        }
    }

    public abstract void OnCrashed(CrashedEventArgs e);

    public virtual void OnWebViewChanged(WebView view, bool success)
    {
        if (success)
        {
            view.Crashed += (sender, e) => this.OnCrashed(e);
            view.CreateSurface += this.OnCreateSurface;
        }
    }

    /// <summary>
    /// True where the game shows through the page at this page point: outside the page's surface or
    /// where its pixel is fully transparent.
    /// </summary>
    public bool IsPointVisible(int x, int y)
    {
        if (this.pixels == null || x < 0 || y < 0 || x >= this.surface.Width || y >= this.surface.Height)
        {
            return true;
        }
        return this.pixels[((x + y * this.surface.Width) << 2) | 3] == 0;
    }

    /// <summary>
    /// Shows or hides the page's search box (Ctrl+F).
    /// </summary>
    public void ToggleSearch()
    {
        this.searchVisible = !this.searchVisible;
        this.CallFunction(PageObjectName, nameof(ToggleSearch), this.searchVisible ? "true" : "false");
    }

    public void SetSize(int width, int height)
    {
        this.bounds = new Rectangle(this.bounds.X, this.bounds.Y, width, height);
    }

    public void ToggleFullScreen()
    {
        MainGame.GraphicsManager.IsFullScreen = !MainGame.GraphicsManager.IsFullScreen;
        MainGame.GraphicsManager.ApplyChanges();
    }

    public void ExitFullScreen()
    {
        if (MainGame.GraphicsManager.IsFullScreen)
        {
            this.ToggleFullScreen();
        }
    }

    /// <summary>
    /// Lets the engine run its waiting page events (loads, page calls) on the game's thread.
    /// </summary>
    public override void Update(GameTime gameTime)
    {
        WebCore.Update();
        base.Update(gameTime);
    }

    public override void Draw(GameTime gameTime)
    {
        if (this.surface == null)
        {
            return;
        }
        if (this.pixels == null || this.pixels.Length != this.surface.Width * this.surface.Height * 4)
        {
            this.ReleaseTexture();
            this.pixels = new byte[this.surface.Width * this.surface.Height * 4];
            this.texture = new Texture2D(this.GraphicsDevice, this.surface.Width, this.surface.Height, false, SurfaceFormat.Color);
        }
        GCHandle handle = GCHandle.Alloc(this.pixels, GCHandleType.Pinned);
        try
        {
            this.surface.CopyTo(handle.AddrOfPinnedObject(), this.surface.Width * 4, 4, true, false);
        }
        finally
        {
            handle.Free();
        }
        this.texture.SetData<byte>(this.pixels);
        MainGame.MainSpriteBatch.Begin();
        MainGame.MainSpriteBatch.Draw(this.texture, this.bounds, Color.White);
        MainGame.MainSpriteBatch.End();
        base.Draw(gameTime);
    }

    private void OnCreateSurface(object sender, CreateSurfaceEventArgs e)
    {
        this.surface = new BitmapSurface(e.Width, e.Height);
        e.Surface = this.surface;
    }
}

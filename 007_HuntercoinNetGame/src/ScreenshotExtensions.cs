using System;
using System.IO;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

public static class ScreenshotExtensions
{
    public static Texture2D CreateSolidTexture(this GraphicsDeviceManager gm, int width, int height, Color color)
    {
        Texture2D t = new Texture2D(gm.GraphicsDevice, width, height);
        var pixels = new Color[width * height];
        for (int i = 0; i < pixels.Length; i++)
        {
            // Going through ToVector3 drops the alpha, so the texture is always fully opaque.
            pixels[i] = new Color(color.ToVector3());
        }
        t.SetData(pixels);
        return t;
    }

    public static void EnsureBackBufferTarget(this GraphicsDevice gd)
    {
        // Under Reach the screenshot is read from the first render target, so drawing has to go
        // into one; this sets up a target the size of the back buffer.
        if (gd.GraphicsProfile == GraphicsProfile.Reach)
        {
            gd.SetRenderTarget(new RenderTarget2D(gd, gd.PresentationParameters.BackBufferWidth, gd.PresentationParameters.BackBufferHeight));
        }
    }

    /// <summary>
    /// Create screenshot and saves it to PNG file.
    /// </summary>
    /// <param name="gd">GraphicsDevice instance.</param>
    /// <param name="path">Path to file to save to.</param>
    public static void SaveScreenshot(this GraphicsDevice gd, string path)
    {
        // Any profile other than Reach or HiDef saves nothing.
        switch (gd.GraphicsProfile)
        {
            case GraphicsProfile.Reach:
                SaveRenderTargetScreenshot(gd, path);
                break;
            case GraphicsProfile.HiDef:
                SaveBackBufferScreenshot(gd, path);
                break;
        }
    }

    /// <summary>
    /// Create and saves a screenshot of HiDef GraphicsProfile
    /// </summary>
    /// <param name="gd">GraphicsDevice instance.</param>
    /// <param name="path">Path to file to save to.</param>
    internal static void SaveBackBufferScreenshot(this GraphicsDevice gd, string path)
    {
        // Four bytes per pixel assume a 32-bit back buffer format; a 1280x720 buffer gives
        // 3,686,400 bytes.
        var backBufferData = new byte[gd.PresentationParameters.BackBufferWidth * gd.PresentationParameters.BackBufferHeight * 4];
        gd.GetBackBufferData(backBufferData);
        Texture2D texture = new Texture2D(gd, gd.PresentationParameters.BackBufferWidth, gd.PresentationParameters.BackBufferHeight, false, gd.PresentationParameters.BackBufferFormat);
        try
        {
            texture.SetData(backBufferData);

            SaveTextureToFile(texture, path);
        }
        finally
        {
            texture.Dispose();
        }
    }

    /// <summary>
    /// Creates a screenshot with Reach GraphicProfile
    /// </summary>
    /// <param name="gd">GraphicsDevice instance.</param>
    /// <param name="path">Path to file to save to.</param>
    internal static void SaveRenderTargetScreenshot(this GraphicsDevice gd, string path)
    {
        // This check runs before the target is unbound, because after that GetRenderTargets no
        // longer returns it.
        if (gd.GetRenderTargets().Length == 0 || gd.GetRenderTargets()[0].RenderTarget == null)
            throw new Exception("Render targets must be used when GraphicsProfile is Reach. If using SpriteBatch alsways pass a RenderTarget2D to Begin method.");

        var renderTarget = (Texture2D)gd.GetRenderTargets()[0].RenderTarget;

        // Release render target to be able to read it's contents
        gd.SetRenderTarget(null);

        // The target was made for this screenshot by EnsureBackBufferTarget, so it goes with it.
        try
        {
            SaveTextureToFile(renderTarget, path);
        }
        finally
        {
            renderTarget.Dispose();
        }
    }

    /// <summary>
    /// Saves Texture2D contents to PNG file.
    /// </summary>
    /// <param name="texture">Texture to save.</param>
    /// <param name="path">Path to file to save to.</param>
    static void SaveTextureToFile(Texture2D texture, string path)
    {
        if (path == null)
            throw new ArgumentNullException("path");

        try
        {
            using (Stream stream = new FileStream(path, FileMode.Create))
            {
                texture.SaveAsPng(stream, texture.Width, texture.Height);
            }
        }
        catch (Exception ex)
        {
            // The inner exception is put into the message text rather than chained, so callers
            // only see it as a string.
            throw new Exception(string.Format("Can not save a screenshot to the file '{0}'. See the InnerException for additional information.\r\n{1}", path, ex.ToString()));
        }
    }
}

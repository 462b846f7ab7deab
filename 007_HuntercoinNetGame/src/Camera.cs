using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

/// <summary>
/// 2D camera over a viewport: the world point at Position shows at Origin (viewport pixels), scaled
/// by Zoom. Zoom stays within its limits; Update pulls the position back inside SetLimits' area.
/// </summary>
public sealed class Camera
{
    // Set by the loading screen for its light effect; nothing reads them back.
    public bool testLight;
    public float Fade;
    public float MinLightRadius;
    public float LightRadius;
    public float ArrowRadius;

    private Viewport viewport;
    private Vector2 position;
    private Vector2 origin;
    private float zoom = 1f;
    private float minZoom = 0.01f;
    private float maxZoom = 10f;
    private float zoomIncrement = 0.1f;
    private Rectangle limits = Rectangle.Empty;
    private EventHandler zoomChanging;
    private EventHandler zoomChanged;

    public Camera(Viewport viewport)
    {
        this.viewport = viewport;
    }

    public Viewport GetViewport()
    {
        return viewport;
    }

    public void SetViewport(Viewport value)
    {
        viewport = value;
    }

    public Vector2 GetOrigin()
    {
        return origin;
    }

    public void SetOrigin(Vector2 value)
    {
        origin = value;
    }

    public Vector2 GetPosition()
    {
        return position;
    }

    public void SetPosition(Vector2 value)
    {
        position = value;
    }

    public float GetZoom()
    {
        return zoom;
    }

    /// <summary>
    /// Clamps to [min, max]. Only a real change raises ZoomChanging and then ZoomChanged, both
    /// after the new zoom is in place.
    /// </summary>
    public void SetZoom(float value)
    {
        float clamped = MathHelper.Clamp(value, minZoom, maxZoom);
        if (clamped == zoom)
        {
            return;
        }
        zoom = clamped;
        if (zoomChanging != null)
        {
            zoomChanging(this, EventArgs.Empty);
        }
        if (zoomChanged != null)
        {
            zoomChanged(this, EventArgs.Empty);
        }
    }

    public float GetMinZoom()
    {
        return minZoom;
    }

    public void SetMinZoom(float value)
    {
        minZoom = value;
        SetZoom(zoom);
    }

    public void SetMaxZoom(float value)
    {
        maxZoom = value;
        SetZoom(zoom);
    }

    public float GetZoomIncrement()
    {
        return zoomIncrement;
    }

    public void SetZoomIncrement(float value)
    {
        zoomIncrement = value;
    }

    /// <summary>
    /// The area the position is kept in, in world pixels; Rectangle.Empty means no limit.
    /// </summary>
    public void SetLimits(Rectangle value)
    {
        limits = value;
    }

    public void SubscribeZoomChanging(EventHandler handler)
    {
        zoomChanging += handler;
    }

    public void SubscribeZoomChanged(EventHandler handler)
    {
        zoomChanged += handler;
    }

    /// <summary>
    /// World to viewport pixels: move Position to the origin, scale by Zoom, then move to Origin.
    /// </summary>
    public Matrix GetTransform()
    {
        return Matrix.CreateTranslation(-position.X, -position.Y, 0f) * Matrix.CreateScale(zoom, zoom, 1f) * Matrix.CreateTranslation(origin.X, origin.Y, 0f);
    }

    /// <summary>
    /// The inverse of GetTransform, for a point in viewport pixels. E.g. position (100, 100),
    /// origin (50, 50) and zoom 2 put viewport point (60, 50) at world (105, 100).
    /// </summary>
    public Vector2 GetWorldPositionFromScreenPosition(Vector2 screenPosition)
    {
        return (screenPosition - origin) / zoom + position;
    }

    /// <summary>
    /// Input may push the position past the limits during a frame; it is pulled back here.
    /// </summary>
    public void Update(GameTime gameTime)
    {
        if (limits != Rectangle.Empty)
        {
            position = new Vector2(MathHelper.Clamp(position.X, limits.Left, limits.Right), MathHelper.Clamp(position.Y, limits.Top, limits.Bottom));
        }
    }
}

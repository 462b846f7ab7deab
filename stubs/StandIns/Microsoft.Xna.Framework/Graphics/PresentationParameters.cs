// Stand-in for XNA 4.0 (Microsoft.Xna.Framework.Graphics PresentationParameters, SurfaceFormat,
// DepthFormat, RenderTargetUsage, GraphicsProfile, RenderTargetBinding): the back buffer's settings.
using System;

namespace Microsoft.Xna.Framework.Graphics
{
    public enum SurfaceFormat
    {
        Color = 0,
        Bgr565 = 1,
        Bgra5551 = 2,
        Bgra4444 = 3,
        Alpha8 = 12,
    }

    public enum DepthFormat
    {
        None = 0,
        Depth16 = 1,
        Depth24 = 2,
        Depth24Stencil8 = 3,
    }

    public enum RenderTargetUsage
    {
        DiscardContents = 0,
        PreserveContents = 1,
        PlatformContents = 2,
    }

    public enum GraphicsProfile
    {
        Reach = 0,
        HiDef = 1,
    }

    public class PresentationParameters
    {
        public PresentationParameters()
        {
            BackBufferWidth = 800;
            BackBufferHeight = 480;
            BackBufferFormat = SurfaceFormat.Color;
            DepthStencilFormat = DepthFormat.Depth24;
        }

        public int BackBufferWidth { get; set; }
        public int BackBufferHeight { get; set; }
        public SurfaceFormat BackBufferFormat { get; set; }
        public DepthFormat DepthStencilFormat { get; set; }
        public RenderTargetUsage RenderTargetUsage { get; set; }
        public bool IsFullScreen { get; set; }
        public IntPtr DeviceWindowHandle { get; set; }
        public Rectangle Bounds => new Rectangle(0, 0, BackBufferWidth, BackBufferHeight);

        public PresentationParameters Clone() => (PresentationParameters)MemberwiseClone();
    }

    public struct RenderTargetBinding
    {
        public RenderTargetBinding(RenderTarget2D renderTarget)
        {
            RenderTarget = renderTarget;
        }

        public Texture RenderTarget { get; }
    }
}

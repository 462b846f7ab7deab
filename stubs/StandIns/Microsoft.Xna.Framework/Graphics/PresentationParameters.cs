// Stand-in for XNA 4.0 (Microsoft.Xna.Framework.Graphics PresentationParameters, SurfaceFormat,
// RenderTargetUsage, GraphicsProfile, RenderTargetBinding): the back buffer's settings.
using System;

namespace Microsoft.Xna.Framework.Graphics
{
    public enum SurfaceFormat
    {
        Color = 0,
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
        }

        public int BackBufferWidth { get; set; }
        public int BackBufferHeight { get; set; }
        public SurfaceFormat BackBufferFormat { get; set; }
        public RenderTargetUsage RenderTargetUsage { get; set; }
        public bool IsFullScreen { get; set; }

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

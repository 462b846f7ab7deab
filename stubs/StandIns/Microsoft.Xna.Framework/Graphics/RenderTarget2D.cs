// Stand-in for XNA 4.0 (Microsoft.Xna.Framework.Graphics.RenderTarget2D): a texture drawn into.
namespace Microsoft.Xna.Framework.Graphics
{
    public class RenderTarget2D : Texture2D
    {
        public RenderTarget2D(GraphicsDevice graphicsDevice, int width, int height)
            : base(graphicsDevice, width, height)
        {
        }

        public RenderTarget2D(GraphicsDevice graphicsDevice, int width, int height, bool mipMap, SurfaceFormat preferredFormat, DepthFormat preferredDepthFormat)
            : this(graphicsDevice, width, height)
        {
        }

        public RenderTarget2D(GraphicsDevice graphicsDevice, int width, int height, bool mipMap, SurfaceFormat preferredFormat, DepthFormat preferredDepthFormat, int preferredMultiSampleCount, RenderTargetUsage usage)
            : this(graphicsDevice, width, height)
        {
            RenderTargetUsage = usage;
        }

        public RenderTargetUsage RenderTargetUsage { get; private set; }
        public DepthFormat DepthStencilFormat => DepthFormat.None;
        public int MultiSampleCount => 0;
    }
}

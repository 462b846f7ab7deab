// Stand-in for XNA 4.0 (Microsoft.Xna.Framework.Graphics.RenderTarget2D): a texture drawn into.
namespace Microsoft.Xna.Framework.Graphics
{
    public class RenderTarget2D : Texture2D
    {
        public RenderTarget2D(GraphicsDevice graphicsDevice, int width, int height)
            : base(graphicsDevice, width, height)
        {
        }
    }
}

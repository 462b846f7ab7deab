// Stand-in for XNA 4.0 (Microsoft.Xna.Framework.Graphics.GraphicsDevice): no GPU; a back buffer of
// pixels in memory that SpriteBatch draws into, or the render target that is set.
using System;

namespace Microsoft.Xna.Framework.Graphics
{
    public class GraphicsDevice
    {
        private RenderTarget2D currentTarget;

        public GraphicsDevice() : this(800, 600) { }

        public GraphicsDevice(int backBufferWidth, int backBufferHeight)
        {
            BackBuffer = new Texture2D(this, backBufferWidth, backBufferHeight);
        }

        /// <summary>The pixels that are shown in the window.</summary>
        internal Texture2D BackBuffer { get; private set; }

        /// <summary>Where drawing lands now: the render target that is set, else the back buffer.</summary>
        internal Texture2D CurrentSurface => (Texture2D)currentTarget ?? BackBuffer;

        public void SetRenderTarget(RenderTarget2D renderTarget)
        {
            currentTarget = renderTarget;
        }

        public void Clear(Color color)
        {
            Color[] pixels = CurrentSurface.Pixels;
            for (int i = 0; i < pixels.Length; i++)
            {
                pixels[i] = color;
            }
        }
    }
}

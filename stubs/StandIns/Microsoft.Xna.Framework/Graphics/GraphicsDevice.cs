// Stand-in for XNA 4.0 (Microsoft.Xna.Framework.Graphics.GraphicsDevice): no GPU; a back buffer of
// pixels in memory that SpriteBatch draws into, or the render target that is set. The game shows
// the back buffer in its window after each Draw.
using System;

namespace Microsoft.Xna.Framework.Graphics
{
    public class GraphicsDevice : IDisposable
    {
        private RenderTarget2D currentTarget;

        public GraphicsDevice() : this(800, 600) { }

        public GraphicsDevice(int backBufferWidth, int backBufferHeight)
            : this(new PresentationParameters { BackBufferWidth = backBufferWidth, BackBufferHeight = backBufferHeight }, GraphicsProfile.Reach)
        {
        }

        public GraphicsDevice(PresentationParameters presentationParameters, GraphicsProfile graphicsProfile)
        {
            PresentationParameters = presentationParameters;
            GraphicsProfile = graphicsProfile;
            Reset(presentationParameters);
        }

        /// <summary>The pixels that are shown in the window.</summary>
        internal Texture2D BackBuffer { get; private set; }

        /// <summary>Where drawing lands now: the render target that is set, else the back buffer.</summary>
        internal Texture2D CurrentSurface => (Texture2D)currentTarget ?? BackBuffer;

        public PresentationParameters PresentationParameters { get; private set; }
        public GraphicsProfile GraphicsProfile { get; private set; }
        public bool IsDisposed { get; private set; }

        /// <summary>Drawing maps to this part of the surface; it is clipped to the surface.</summary>
        public Viewport Viewport { get; set; }

        /// <summary>SpriteBatch clips to this when its RasterizerState has ScissorTestEnable.</summary>
        public Rectangle ScissorRectangle { get; set; }

        /// <summary>Sets the surface drawn into (null: the back buffer); the viewport and scissor become the whole surface, as in XNA.</summary>
        public void SetRenderTarget(RenderTarget2D renderTarget)
        {
            currentTarget = renderTarget;
            Viewport = new Viewport(CurrentSurface.Bounds);
            ScissorRectangle = CurrentSurface.Bounds;
        }

        public RenderTargetBinding[] GetRenderTargets() => currentTarget == null ? new RenderTargetBinding[0] : new[] { new RenderTargetBinding(currentTarget) };

        /// <summary>Clears the viewport part of the current surface.</summary>
        public void Clear(Color color)
        {
            Texture2D surface = CurrentSurface;
            Rectangle area = Rectangle.Intersect(Viewport.Bounds, surface.Bounds);
            Color[] pixels = surface.Pixels;
            for (int y = area.Top; y < area.Bottom; y++)
            {
                for (int x = area.Left; x < area.Right; x++)
                {
                    pixels[y * surface.Width + x] = color;
                }
            }
        }

        public void GetBackBufferData<T>(T[] data) where T : struct => BackBuffer.GetData(data);

        /// <summary>A new back buffer of the parameters' size (its pixels cleared); viewport and scissor cover it.</summary>
        public void Reset(PresentationParameters presentationParameters)
        {
            PresentationParameters = presentationParameters;
            BackBuffer = new Texture2D(this, Math.Max(1, presentationParameters.BackBufferWidth), Math.Max(1, presentationParameters.BackBufferHeight));
            currentTarget = null;
            SetRenderTarget(null);
        }

        public void Dispose()
        {
            IsDisposed = true;
        }
    }
}

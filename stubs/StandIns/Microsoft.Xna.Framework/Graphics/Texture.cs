// Stand-in for XNA 4.0 (Microsoft.Xna.Framework.Graphics GraphicsResource and Texture): the base of
// textures, with name, tag and disposal.
using System;

namespace Microsoft.Xna.Framework.Graphics
{
    public abstract class GraphicsResource : IDisposable
    {
        protected GraphicsResource(GraphicsDevice graphicsDevice)
        {
            GraphicsDevice = graphicsDevice;
        }

        public GraphicsDevice GraphicsDevice { get; private set; }
        public string Name { get; set; }
        public object Tag { get; set; }
        public bool IsDisposed { get; private set; }

        public void Dispose()
        {
            Dispose(true);
        }

        protected virtual void Dispose(bool disposing)
        {
            // Only flags it here; XNA also frees device memory.
            IsDisposed = true;
        }
    }

    public abstract class Texture : GraphicsResource
    {
        protected Texture(GraphicsDevice graphicsDevice)
            : base(graphicsDevice)
        {
        }
    }
}

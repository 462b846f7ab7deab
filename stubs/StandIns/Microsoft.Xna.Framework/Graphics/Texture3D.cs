// Stand-in for XNA 4.0 (Microsoft.Xna.Framework.Graphics.Texture3D and Model): held by the game's
// content caches only; no 3D drawing here, so they carry their size and name.
namespace Microsoft.Xna.Framework.Graphics
{
    public class Texture3D : Texture
    {
        public Texture3D(GraphicsDevice graphicsDevice, int width, int height, int depth)
            : base(graphicsDevice)
        {
            Width = width;
            Height = height;
            Depth = depth;
        }

        public int Width { get; }
        public int Height { get; }
        public int Depth { get; }
    }

    public class Model
    {
        public object Tag { get; set; }
    }
}

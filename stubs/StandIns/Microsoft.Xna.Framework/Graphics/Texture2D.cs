// Stand-in for XNA 4.0 (Microsoft.Xna.Framework.Graphics.Texture2D): a texture that keeps its pixels in memory.
using System;

namespace Microsoft.Xna.Framework.Graphics
{
    public class Texture2D : IDisposable
    {
        public Texture2D(GraphicsDevice graphicsDevice, int width, int height)
        {
            GraphicsDevice = graphicsDevice;
            Width = width;
            Height = height;
            Pixels = new Color[width * height];
        }

        public GraphicsDevice GraphicsDevice { get; private set; }
        public int Width { get; private set; }
        public int Height { get; private set; }
        public Rectangle Bounds => new Rectangle(0, 0, Width, Height);
        public string Name { get; set; }
        public object Tag { get; set; }
        public bool IsDisposed { get; private set; }

        internal Color[] Pixels { get; private set; }

        public void SetData<T>(T[] data) where T : struct
        {
            if (data is Color[] colors)
            {
                Array.Copy(colors, Pixels, Math.Min(colors.Length, Pixels.Length));
            }
            else if (data is uint[] packed)
            {
                for (int i = 0; i < Math.Min(packed.Length, Pixels.Length); i++)
                {
                    Pixels[i].PackedValue = packed[i];
                }
            }
            else
            {
                throw new NotSupportedException("Texture data of type " + typeof(T).Name);
            }
        }

        public void GetData<T>(T[] data) where T : struct
        {
            if (data is Color[] colors)
            {
                Array.Copy(Pixels, colors, Math.Min(colors.Length, Pixels.Length));
            }
            else if (data is uint[] packed)
            {
                for (int i = 0; i < Math.Min(packed.Length, Pixels.Length); i++)
                {
                    packed[i] = Pixels[i].PackedValue;
                }
            }
            else
            {
                throw new NotSupportedException("Texture data of type " + typeof(T).Name);
            }
        }

        public void Dispose()
        {
            IsDisposed = true;
        }
    }
}

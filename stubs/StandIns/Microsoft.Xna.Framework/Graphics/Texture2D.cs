// Stand-in for XNA 4.0 (Microsoft.Xna.Framework.Graphics.Texture2D): a texture that keeps its pixels
// in memory (premultiplied RGBA, as XNA's content pipeline gives); FromStream and SaveAsPng/Jpeg go
// through System.Drawing.
using System;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Runtime.InteropServices;

namespace Microsoft.Xna.Framework.Graphics
{
    public class Texture2D : Texture
    {
        public Texture2D(GraphicsDevice graphicsDevice, int width, int height)
            : base(graphicsDevice)
        {
            Width = width;
            Height = height;
            Pixels = new Color[width * height];
        }

        /// <summary>
        /// mipMap and format are ignored here: one Color level is always kept, while XNA honours
        /// both.
        /// </summary>
        public Texture2D(GraphicsDevice graphicsDevice, int width, int height, bool mipMap, SurfaceFormat format)
            : this(graphicsDevice, width, height)
        {
        }

        public int Width { get; private set; }
        public int Height { get; private set; }
        public Rectangle Bounds => new Rectangle(0, 0, Width, Height);

        internal Color[] Pixels { get; private set; }

        /// <summary>Decodes a PNG, JPEG, BMP or GIF image; the colours are premultiplied by alpha.</summary>
        public static Texture2D FromStream(GraphicsDevice graphicsDevice, Stream stream)
        {
            using (Bitmap bitmap = new Bitmap(stream))
            {
                Texture2D texture = new Texture2D(graphicsDevice, bitmap.Width, bitmap.Height);
                int[] argb = new int[bitmap.Width * bitmap.Height];
                BitmapData data = bitmap.LockBits(new System.Drawing.Rectangle(0, 0, bitmap.Width, bitmap.Height), ImageLockMode.ReadOnly, PixelFormat.Format32bppArgb);
                for (int y = 0; y < bitmap.Height; y++)
                {
                    Marshal.Copy(data.Scan0 + y * data.Stride, argb, y * bitmap.Width, bitmap.Width);
                }
                bitmap.UnlockBits(data);
                for (int i = 0; i < argb.Length; i++)
                {
                    // Colours are premultiplied here; XNA's FromStream keeps them as stored in the
                    // file.
                    int a = (argb[i] >> 24) & 255;
                    texture.Pixels[i] = new Color(((argb[i] >> 16) & 255) * a / 255, ((argb[i] >> 8) & 255) * a / 255, (argb[i] & 255) * a / 255, a);
                }
                return texture;
            }
        }

        public void SaveAsPng(Stream stream, int width, int height) => Save(stream, width, height, ImageFormat.Png);
        public void SaveAsJpeg(Stream stream, int width, int height) => Save(stream, width, height, ImageFormat.Jpeg);

        private void Save(Stream stream, int width, int height, ImageFormat format)
        {
            using (Bitmap bitmap = ToBitmap(Pixels, Width, Height, false))
            {
                if (width == Width && height == Height)
                {
                    bitmap.Save(stream, format);
                    return;
                }
                using (Bitmap scaled = new Bitmap(bitmap, width, height))
                {
                    scaled.Save(stream, format);
                }
            }
        }

        /// <summary>A bitmap of the pixels (un-premultiplied; with <paramref name="opaque"/> every pixel shows fully).</summary>
        internal static Bitmap ToBitmap(Color[] pixels, int width, int height, bool opaque)
        {
            int[] argb = new int[pixels.Length];
            for (int i = 0; i < pixels.Length; i++)
            {
                Color c = pixels[i];
                if (opaque || c.A == 255)
                {
                    argb[i] = unchecked((int)0xFF000000) | (c.R << 16) | (c.G << 8) | c.B;
                }
                else if (c.A != 0)
                {
                    argb[i] = (c.A << 24) | (Math.Min(255, c.R * 255 / c.A) << 16) | (Math.Min(255, c.G * 255 / c.A) << 8) | Math.Min(255, c.B * 255 / c.A);
                }
            }
            Bitmap bitmap = new Bitmap(width, height, PixelFormat.Format32bppArgb);
            BitmapData data = bitmap.LockBits(new System.Drawing.Rectangle(0, 0, width, height), ImageLockMode.WriteOnly, PixelFormat.Format32bppArgb);
            for (int y = 0; y < height; y++)
            {
                Marshal.Copy(argb, y * width, data.Scan0 + y * data.Stride, width);
            }
            bitmap.UnlockBits(data);
            return bitmap;
        }

        public void SetData<T>(T[] data) where T : struct => SetData(0, null, data, 0, data.Length);
        public void SetData<T>(T[] data, int startIndex, int elementCount) where T : struct => SetData(0, null, data, startIndex, elementCount);

        /// <summary>Writes Color, uint (packed RGBA) or byte (R, G, B, A per pixel) data into the rectangle (whole texture when null).</summary>
        public void SetData<T>(int level, Rectangle? rect, T[] data, int startIndex, int elementCount) where T : struct
        {
            Copy(rect ?? Bounds, data, startIndex, elementCount, true);
        }

        public void GetData<T>(T[] data) where T : struct => GetData(0, null, data, 0, data.Length);
        public void GetData<T>(T[] data, int startIndex, int elementCount) where T : struct => GetData(0, null, data, startIndex, elementCount);

        public void GetData<T>(int level, Rectangle? rect, T[] data, int startIndex, int elementCount) where T : struct
        {
            Copy(rect ?? Bounds, data, startIndex, elementCount, false);
        }

        private void Copy<T>(Rectangle rect, T[] data, int startIndex, int elementCount, bool write)
        {
            int perPixel = data is byte[] ? 4 : 1;
            // Only Color, uint and byte arrays work here; XNA accepts any struct matching the
            // surface format.
            if (!(data is Color[] || data is uint[] || data is byte[]))
            {
                throw new NotSupportedException("Texture data of type " + typeof(T).Name);
            }
            // A count that does not fit the rectangle is clamped here, where XNA throws.
            int count = Math.Min(elementCount / perPixel, rect.Width * rect.Height);
            for (int i = 0; i < count; i++)
            {
                int p = (rect.Y + i / rect.Width) * Width + rect.X + i % rect.Width;
                int d = startIndex + i * perPixel;
                if (data is Color[] colors)
                {
                    if (write) Pixels[p] = colors[d]; else colors[d] = Pixels[p];
                }
                else if (data is uint[] packed)
                {
                    if (write) Pixels[p].PackedValue = packed[d]; else packed[d] = Pixels[p].PackedValue;
                }
                else if (data is byte[] bytes)
                {
                    if (write)
                    {
                        Pixels[p] = new Color(bytes[d], bytes[d + 1], bytes[d + 2], bytes[d + 3]);
                    }
                    else
                    {
                        bytes[d] = Pixels[p].R; bytes[d + 1] = Pixels[p].G; bytes[d + 2] = Pixels[p].B; bytes[d + 3] = Pixels[p].A;
                    }
                }
            }
        }
    }
}

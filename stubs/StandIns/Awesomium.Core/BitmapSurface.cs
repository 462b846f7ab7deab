// Stand-in for Awesomium.NET 1.7 (Awesomium.Core.BitmapSurface): the 32-bit BGRA pixel buffer a
// view renders into. The stand-in paints no page, so the pixels stay transparent black.
using System;
using System.Runtime.InteropServices;

namespace Awesomium.Core
{
    public class BitmapSurface : IDisposable
    {
        private byte[] buffer;

        public BitmapSurface(int width, int height)
        {
            this.Width = width;
            this.Height = height;
            this.buffer = new byte[width * height * 4];
        }

        public int Width { get; private set; }

        public int Height { get; private set; }

        /// <summary>
        /// Copies the pixels to destBuffer, destDepth bytes a pixel and destRowSpan bytes a row,
        /// swapping blue and red for RGBA and turning the rows upside down where asked.
        /// </summary>
        public void CopyTo(IntPtr destBuffer, int destRowSpan, int destDepth, bool convertToRGBA, bool flipY)
        {
            if (this.buffer == null)
            {
                throw new ObjectDisposedException(nameof(BitmapSurface));
            }
            byte[] row = new byte[this.Width * destDepth];
            for (int y = 0; y < this.Height; y++)
            {
                int start = (flipY ? this.Height - 1 - y : y) * this.Width * 4;
                for (int x = 0; x < this.Width; x++)
                {
                    for (int c = 0; c < destDepth; c++)
                    {
                        row[(x * destDepth) + c] = this.buffer[start + (x * 4) + (convertToRGBA && c < 3 ? 2 - c : c)];
                    }
                }
                Marshal.Copy(row, 0, destBuffer + (y * destRowSpan), row.Length);
            }
        }

        public void Dispose()
        {
            this.buffer = null;
        }
    }
}

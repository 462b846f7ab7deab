// Stand-in for XNA 4.0 (Microsoft.Xna.Framework.Graphics.SpriteFont): a System.Drawing font that
// measures text the same way SpriteBatch.DrawString paints it.
using System.Drawing;
using Vector2 = Microsoft.Xna.Framework.Vector2;

namespace Microsoft.Xna.Framework.Graphics
{
    public class SpriteFont
    {
        private static readonly Bitmap MeasureSurface = new Bitmap(1, 1);

        public SpriteFont() : this(12f) { }

        public SpriteFont(float size)
        {
            Font = new Font(FontFamily.GenericSansSerif, size, GraphicsUnit.Pixel);
            LineSpacing = (int)System.Math.Ceiling(Font.GetHeight());
        }

        /// <summary>A face as XNA's .spritefont names it; the size is in points, as there.</summary>
        public SpriteFont(string fontName, float size, string style)
        {
            Font = new Font(fontName, size, (FontStyle)System.Enum.Parse(typeof(FontStyle), style), GraphicsUnit.Point);
            LineSpacing = (int)System.Math.Ceiling(Font.GetHeight());
        }

        internal Font Font { get; private set; }

        public int LineSpacing { get; set; }
        public float Spacing { get; set; }

        public Vector2 MeasureString(string text)
        {
            // Null gives zero here, where XNA throws; XNA also throws on characters its font
            // lacks.
            if (string.IsNullOrEmpty(text))
            {
                return Vector2.Zero;
            }
            lock (MeasureSurface)
            {
                using (System.Drawing.Graphics graphics = System.Drawing.Graphics.FromImage(MeasureSurface))
                {
                    SizeF size = graphics.MeasureString(text, Font, PointF.Empty, StringFormat.GenericTypographic);
                    return new Vector2((float)System.Math.Ceiling(size.Width), (float)System.Math.Ceiling(size.Height));
                }
            }
        }
    }
}

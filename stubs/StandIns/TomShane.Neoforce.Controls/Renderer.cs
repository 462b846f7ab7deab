// Stand-in for Neoforce Controls (TomShane.Neoforce.Controls): Renderer, which draws the controls
// through the SpriteBatch stand-in: textures, filled rectangles, borders and text.
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace TomShane.Neoforce.Controls
{
    public class Renderer
    {
        private readonly Texture2D pixel;

        public Renderer(Manager manager)
        {
            Manager = manager;
            SpriteBatch = new SpriteBatch(manager.GraphicsDevice);
            pixel = new Texture2D(manager.GraphicsDevice, 1, 1);
            pixel.SetData(new[] { Color.White });
        }

        public Manager Manager { get; private set; }
        public SpriteBatch SpriteBatch { get; private set; }

        /// <summary>Starts the batch; the SpriteBatch stand-in always blends by alpha, whatever the mode.</summary>
        public void Begin(BlendingMode mode)
        {
            SpriteBatch.Begin();
        }

        public void End()
        {
            SpriteBatch.End();
        }

        public void Draw(Texture2D texture, Rectangle destination, Color color)
        {
            SpriteBatch.Draw(texture, destination, color);
        }

        public void Draw(Texture2D texture, int left, int top, Rectangle source, Color color)
        {
            SpriteBatch.Draw(texture, new Vector2(left, top), source, color);
        }

        internal void Fill(Rectangle rect, Color color)
        {
            if (color.A > 0)
            {
                SpriteBatch.Draw(pixel, rect, color);
            }
        }

        internal void Border(Rectangle rect, Color color)
        {
            Fill(new Rectangle(rect.X, rect.Y, rect.Width, 1), color);
            Fill(new Rectangle(rect.X, rect.Bottom - 1, rect.Width, 1), color);
            Fill(new Rectangle(rect.X, rect.Y, 1, rect.Height), color);
            Fill(new Rectangle(rect.Right - 1, rect.Y, 1, rect.Height), color);
        }

        internal void DrawText(string text, Rectangle rect, Color color, Alignment alignment)
        {
            if (string.IsNullOrEmpty(text) || color.A == 0)
            {
                return;
            }
            SpriteFont font = Manager.Skin.Font;
            Vector2 size = font.MeasureString(text);
            float x = alignment == Alignment.MiddleCenter ? rect.X + (rect.Width - size.X) / 2 : rect.X + 2;
            float y = alignment == Alignment.TopLeft ? rect.Y + 2 : rect.Y + (rect.Height - size.Y) / 2;
            SpriteBatch.DrawString(font, text, new Vector2((int)x, (int)y), color);
        }
    }
}

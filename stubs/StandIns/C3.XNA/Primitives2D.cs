// Stand-in for C3.XNA (Primitives2D): lines and filled rectangles as extension methods on SpriteBatch,
// painted as a stretched one-pixel white texture through the SpriteBatch stand-in, as C3.XNA does.
using System;
using System.Runtime.CompilerServices;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace C3.XNA
{
    public static class Primitives2D
    {
        private static readonly ConditionalWeakTable<GraphicsDevice, Texture2D> Pixels = new ConditionalWeakTable<GraphicsDevice, Texture2D>();

        private static Texture2D Pixel(SpriteBatch spriteBatch) => Pixels.GetValue(spriteBatch.GraphicsDevice, device =>
        {
            Texture2D pixel = new Texture2D(device, 1, 1);
            pixel.SetData(new[] { Color.White });
            return pixel;
        });

        /// <summary>A line from point1 to point2; the thickness lies on one side of it, as in C3.XNA.</summary>
        public static void DrawLine(this SpriteBatch spriteBatch, Vector2 point1, Vector2 point2, Color color, float thickness)
        {
            float length = Vector2.Distance(point1, point2);
            float angle = (float)Math.Atan2(point2.Y - point1.Y, point2.X - point1.X);
            spriteBatch.Draw(Pixel(spriteBatch), point1, null, color, angle, Vector2.Zero, new Vector2(length, thickness), SpriteEffects.None, 0f);
        }

        public static void DrawLine(this SpriteBatch spriteBatch, Vector2 point1, Vector2 point2, Color color) => DrawLine(spriteBatch, point1, point2, color, 1f);

        public static void FillRectangle(this SpriteBatch spriteBatch, Vector2 location, Vector2 size, Color color)
        {
            spriteBatch.Draw(Pixel(spriteBatch), location, null, color, 0f, Vector2.Zero, size, SpriteEffects.None, 0f);
        }

        public static void FillRectangle(this SpriteBatch spriteBatch, Rectangle rect, Color color)
        {
            spriteBatch.Draw(Pixel(spriteBatch), rect, color);
        }
    }
}

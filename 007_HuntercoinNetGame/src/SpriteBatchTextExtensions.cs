/*
 * Draws text inside a rectangle, centred by default: the origin is half the measured size and the
 * draw point is the rectangle's centre. Each alignment flag moves the origin by half the free
 * space.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

public static class SpriteBatchTextExtensions
{
	public static void DrawCenteredString(this SpriteBatch spriteBatch, SpriteFont font, string text, Microsoft.Xna.Framework.Rectangle rect, TextAlignment alignment, Color color)
	{
		spriteBatch.DrawCenteredString (font, text, rect, alignment, color, 1.0f);
	}
	public static void DrawCenteredString(this SpriteBatch spriteBatch, SpriteFont font, string text, Microsoft.Xna.Framework.Rectangle rect, TextAlignment alignment, Color color, float sizeFactor)
	{
		var measured = font.MeasureString(text);
		var drawPoint = new Vector2 (rect.Center.X, rect.Center.Y);
		var translate = measured * 0.5f;

		// Example: width 100 and text 40 wide give origin X 20 + (50 - 20) = 50, so AlignLeft puts
		// the text's left edge on the rectangle's left edge.
		if ((alignment & TextAlignment.AlignLeft) == TextAlignment.AlignLeft)
			translate.X += rect.Width / 2 - measured.X / 2;
		if ((alignment & TextAlignment.AlignRight) == TextAlignment.AlignRight)
			translate.X -= rect.Width / 2 - measured.X / 2;

		if ((alignment & TextAlignment.AlignTop) == TextAlignment.AlignTop)
			translate.Y += rect.Height / 2 - measured.Y / 2;
		if ((alignment & TextAlignment.AlignBottom) == TextAlignment.AlignBottom)
			translate.Y -= rect.Height / 2 - measured.Y / 2;
		spriteBatch.DrawString(font, text, drawPoint, color, 0f, translate, sizeFactor, SpriteEffects.None, 0f);
	}
}

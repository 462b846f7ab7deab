/*
 * Tells whether the cursor lies inside the bounds of the graphics device viewport held by
 * MainGame.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;

public static class MouseExtensions
{
	public static bool IsWithinViewport(this MouseState mouseState)
	{
		Point mousePoint = new Point(mouseState.X, mouseState.Y);
		return MainGame.GraphicsManager.GraphicsDevice.Viewport.Bounds.Contains(mousePoint);
	}
}

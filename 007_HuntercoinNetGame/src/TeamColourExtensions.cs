/*
 * Maps each of the four player colours to the XNA colour of the same name, and any other value to
 * white.
 */
using Microsoft.Xna.Framework;

public static class TeamColourExtensions
{
    public static Color ToXnaColor(this PlayerColor teamColor)
    {
        switch (teamColor)
        {
            case PlayerColor.Yellow:
                return Color.Yellow;
            case PlayerColor.Red:
                return Color.Red;
            case PlayerColor.Green:
                return Color.Green;
            case PlayerColor.Blue:
                return Color.Blue;
            // Unlisted enum values fall back to white.
            default:
                return Color.White;
        }
    }
}

using Microsoft.Xna.Framework;

public static class TeamColourExtensions
{
    /// <summary>
    /// Any colour not listed here, including new enum values, is shown as white.
    /// </summary>
    public static Color ToXnaColor(this TeamColor2 teamColor)
    {
        switch (teamColor)
        {
            case TeamColor2.Yellow:
                return Color.Yellow;
            case TeamColor2.Red:
                return Color.Red;
            case TeamColor2.Green:
                return Color.Green;
            case TeamColor2.Blue:
                return Color.Blue;
            default:
                return Color.White;
        }
    }
}

using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

public sealed class SpriteSheet
{
    public Texture2D Texture;

    /// <summary>
    /// Frames are read row by row from the left. Frames that don't fit in the texture width are
    /// dropped, e.g. 100 px / 32 px gives 3 per row. A width of zero throws DivideByZeroException.
    /// </summary>
    public SpriteSheet(Texture2D texture, int width, int height)
    {
        Texture = texture;

        SetFrameWidth(width);
        SetFrameHeight(height);

        _FramesPerRow = Texture.Width / width;
    }

    private int _FramesPerRow;

    private int _FrameWidth;
    /// <summary>
    /// Get width of current sprite frame.
    /// </summary>
    /// <returns></returns>
    public int GetFrameWidth()
    {
        return _FrameWidth;
    }
    private void SetFrameWidth(int value)
    {
        _FrameWidth = value;
    }

    private int _FrameHeight;
    /// <summary>
    /// Get height of current sprite frame.
    /// </summary>
    /// <returns></returns>
    public int GetFrameHeight()
    {
        return _FrameHeight;
    }
    private void SetFrameHeight(int value)
    {
        _FrameHeight = value;
    }

    /// <summary>
    /// Get frame area to render, based on given number.
    /// </summary>
    /// <param name="nb"></param>
    /// <returns></returns>
    public Rectangle GetFrameRectangle(int nb)
    {
        // With 3 frames per row, frame 7 is column 1 and row 2, so its rectangle starts at (32,
        // 64) for 32 px frames.
        int nbX = nb % _FramesPerRow;
        int nbY = nb / _FramesPerRow;

        return new Rectangle(nbX * GetFrameWidth(), nbY * GetFrameHeight(), GetFrameWidth(), GetFrameHeight());
    }
}

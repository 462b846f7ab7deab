/*
 * Counts Draw calls and, once per second of game time, publishes that count as the frame rate. The
 * rate is drawn as shadowed text that turns red while the game reports it is running slowly.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

public sealed class FpsCounter : DrawableGameComponent
{
    private MainGame game;

    private SpriteFont font;

    private int framesPerSecond;

    private int frameCount;

    private TimeSpan elapsed = TimeSpan.Zero;

    public FpsCounter(MainGame game)
        : base(game)
    {
        this.game = game;
    }

    protected override void LoadContent()
    {
        font = game.GetFont(StringTable.GetString(-1916502778));
    }

    protected override void UnloadContent()
    {
        game.UnloadFont(StringTable.GetString(-1916502778));
    }

    public override void Update(GameTime gameTime)
    {
        elapsed += gameTime.ElapsedGameTime;
        if (elapsed > TimeSpan.FromSeconds(1.0))
        {
            // Subtracting one second instead of resetting to zero carries the overshoot into the
            // next second, so 1.016 s of elapsed time leaves 0.016 s.
            elapsed -= TimeSpan.FromSeconds(1.0);
            framesPerSecond = frameCount;
            frameCount = 0;
        }
    }

    public override void Draw(GameTime gameTime)
    {
        SpriteBatch spriteBatch = MainGame.MainSpriteBatch;
        // Frames are counted in Draw rather than Update, so the figure reflects frames actually
        // rendered.
        frameCount++;
        string text = string.Format(StringTable.GetString(-1916502762), framesPerSecond);
        MainGame.MainSpriteBatch.Begin();
        // A black copy one pixel down and right of the main text acts as a drop shadow.
        spriteBatch.DrawString(font, text, new Vector2(33f, 33f), Color.Black);
        spriteBatch.DrawString(font, text, new Vector2(32f, 32f), gameTime.IsRunningSlowly ? Color.Red : Color.White);
        spriteBatch.End();
    }
}

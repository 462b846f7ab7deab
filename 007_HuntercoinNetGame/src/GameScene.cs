using Microsoft.Xna.Framework;

/// <summary>
/// Game scene base.
/// </summary>
public class GameScene
{
    /// <summary>
    /// Parent game.
    /// </summary>
    public MainGame game;

    public bool isPaused;

    public bool isEnabled = true;

    public Color backgroundColor = Color.CornflowerBlue;

	/// <summary>
	/// Scene starts enabled and unpaused with a cornflower blue background.
	/// </summary>
	public GameScene(MainGame game)
    {
        this.game = game;
    }

    public virtual void Initialize()
    {
    }

    public virtual void LoadContent()
    {
    }

    /// <summary>
    /// Update the state.
    /// </summary>
    /// <param name="gameTime">GameTime.</param>
    public virtual void Update(GameTime gameTime)
    {
    }

    /// <summary>
    /// Draws the state.
    /// </summary>
    /// <param name="gameTime">GameTime.</param>
    public virtual void Draw(GameTime gameTime)
    {
    }

    public virtual void UnloadContent()
    {
    }
}

using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using TomShane.Neoforce.Controls;

/// <summary>
/// Draw only copies the Neoforce manager's render target to the screen origin, and draws nothing
/// while that target is null. MainGame.Update updates the manager, once a frame.
/// </summary>
public sealed class GuiComponent : DrawableGameComponent {
    private MainGame game;
    private Manager manager;

    public GuiComponent(MainGame game, Manager manager) : base(game) {
        this.game = game;
        this.manager = manager;
    }

    public override void Draw(GameTime gameTime) {
        if (manager.RenderTarget != null)
		{
			SpriteBatch spriteBatch = MainGame.MainSpriteBatch;
			spriteBatch.Begin(SpriteSortMode.Deferred, BlendState.AlphaBlend);
			spriteBatch.Draw(manager.RenderTarget, Vector2.Zero, Color.White);
			spriteBatch.End();
		}
    }
}

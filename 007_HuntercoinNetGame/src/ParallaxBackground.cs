/*
 * Draws two scrolling textures across the world screen's camera viewport, each drifting at its own
 * rate. Update advances per-texture offsets by elapsed time, and Draw turns those offsets into
 * wrapping source rectangles through GetSourceRectangle. Both Update and Draw skip their work
 * while the game has no WorldScreen. Re-enabling the component resets all offsets to zero.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

public sealed class ParallaxBackground : DrawableGameComponent
    {
    MainGame game; Texture2D sugarTexture, rainbowTexture; Single sugarOffsetX; Single sugarOffsetY; Single rainbowOffsetX; Single rainbowOffsetY;

    public ParallaxBackground(MainGame game) : base(game)
        {
        this.game = game;
        }

    public override void Initialize()
        {
        base.Initialize();
        }

    protected override void LoadContent()
        {
        this.sugarTexture = game.GetTexture("Assets/Content/Gfx/Particles/Sugar");
        this.rainbowTexture = game.GetTexture("Assets/Content/Gfx/Particles/Rainbow");
        }

    protected override void UnloadContent()
        {
        game.UnloadTexture("Assets/Content/Gfx/Particles/Sugar");
        game.UnloadTexture("Assets/Content/Gfx/Particles/Rainbow");
        }

    public override void Update(GameTime gameTime)
        {
        if (this.game.WorldScreen == null)
            return;

        this.game.WorldScreen.GetCamera();
        // Offsets grow by speed times elapsed seconds, so a 0.5 second step moves sugar 1.5 on
        // both axes and rainbow 2.5 in X and 2.4 in Y, letting the layers slide against each
        // other.
        this.sugarOffsetX += 3.0F * (Single)gameTime.ElapsedGameTime.TotalSeconds;
        this.sugarOffsetY += 3.0F * (Single)gameTime.ElapsedGameTime.TotalSeconds;
        this.rainbowOffsetX += 5.0F * (Single)gameTime.ElapsedGameTime.TotalSeconds;
        this.rainbowOffsetY += 4.8F * (Single)gameTime.ElapsedGameTime.TotalSeconds;

        base.Update(gameTime);
        }

    public override void Draw(GameTime gameTime)
        {
        if (this.game.WorldScreen == null)
            return;

        Camera camera = this.game.WorldScreen.GetCamera(); Viewport previousViewport = this.game.GraphicsDevice.Viewport; this.game.GraphicsDevice.Viewport = camera.GetViewport();
        // The sampled area is the viewport divided by zoom and by 10, so an 800 by 600 viewport at
        // zoom 2 samples 40 by 30 texels, stretched over the whole viewport.
        Int32 width, height; Viewport widthViewport = camera.GetViewport(); width = (Int32)(widthViewport.Width / camera.GetZoom() / 10.0F); Viewport heightViewport = camera.GetViewport();
        height = (Int32)(heightViewport.Height / camera.GetZoom() / 10.0F);

        // LinearWrap makes source rectangles that run past the texture edges repeat the texture,
        // so the offsets can keep growing.
        Color tint = new Color(0.12f, 0.30f, 0.15f, 0.9f); SpriteBatch spriteBatch = MainGame.MainSpriteBatch; spriteBatch.Begin(SpriteSortMode.Deferred, null, SamplerState.LinearWrap, null, null, null);

        Rectangle destination = new Rectangle(0, 0, camera.GetViewport().Width, camera.GetViewport().Height);
        spriteBatch.Draw(this.sugarTexture, destination, new Rectangle?(this.GetSourceRectangle(this.sugarOffsetX, this.sugarOffsetY, width, height)), tint);
        spriteBatch.Draw(this.rainbowTexture, destination, new Rectangle?(this.GetSourceRectangle(this.rainbowOffsetX, this.rainbowOffsetY, width, height)), tint);
        spriteBatch.End();
        // The previous viewport is put back so components drawn later are not clipped to the
        // camera's area.
        this.game.GraphicsDevice.Viewport = previousViewport;

        base.Draw(gameTime);
        }

    Rectangle GetSourceRectangle(Single offsetX, Single offsetY, Int32 width, Int32 height)
        {
        Camera camera = this.game.WorldScreen.GetCamera();
        // The left edge follows the camera plus the offset scaled by zoom over 10; camera X 100,
        // offset 20 and zoom 2 give 104.
        Int32 left = (Int32)(camera.GetPosition().X + offsetX * camera.GetZoom() / 10.0F);
        Int32 top = (Int32)(camera.GetPosition().Y + offsetY * camera.GetZoom() / 10.0F);

        return new Rectangle(left, top, width, height);
        }

    protected override void OnEnabledChanged(Object sender, EventArgs args)
        {
        if (base.Enabled)
            {
            this.sugarOffsetX = this.rainbowOffsetX = this.sugarOffsetY = this.rainbowOffsetY = 0.0F;
            }

        base.OnEnabledChanged(sender, args);
        }
    }

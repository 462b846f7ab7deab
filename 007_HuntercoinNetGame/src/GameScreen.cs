/*
 * Shows a waiting screen: an icon and a coin animation sit at the camera origin, with a caption
 * under them, over a background that pulses in dark red. The constructor builds the camera and the
 * pulse timer. Initialize loads the font and sprites, creates the animation manager and calls
 * SpawnCoin, which puts both sprites in the "main" group. Update animates that group, Draw renders
 * it, the resize handler recentres it and UnloadContent removes it. Initialize must run before the
 * window is resized, since the resize handler reads the animation manager that Initialize creates.
 */
using System;
using HuntercoinNetGame.Entity;
using Microsoft.Xna.Framework;
using AnimationLibrary;
using Microsoft.Xna.Framework.Graphics;

public sealed class GameScreen : GameScene
{
    Camera camera;
    MainGame mainGame;
    AnimationManager animations;
    SpriteFont font;
    AnimatedSprite iconSprite;
    AnimatedSprite coinSprite;

    PulseTimer Clock;

    public GameScreen(MainGame game) : base(game)
    {
        isPaused = false;
        backgroundColor = Color.Black;
        this.mainGame = game;
        // The viewport covers the whole client area, so the camera origin and position start at
        // its centre; an 800x600 window gives (400,300) for both.
        Viewport viewport = new Viewport(0, 0, this.game.Window.ClientBounds.Width, this.game.Window.ClientBounds.Height);
        this.camera = new Camera(viewport);
        camera.testLight = false;
        camera.Fade = 10f;
        camera.MinLightRadius = 0.1f;
        camera.LightRadius = 0.2f;
        // The origin is the point the sprites and caption are placed around, and it follows the window
        // centre when the window is resized.
        camera.SetOrigin(new Vector2(viewport.Width / 2, viewport.Height / 2));
        camera.SetPosition(new Vector2(viewport.Width / 2, viewport.Height / 2));
        camera.ArrowRadius = 2f;
        // On resize the camera gets the new viewport and centre, and every sprite already in
        // "main" is moved there, because SpawnCoin fixed their positions at the old origin.
        game.Window.ClientSizeChanged += (object s, EventArgs e) => {
            Viewport v = new Viewport(0, 0, this.game.Window.ClientBounds.Width, this.game.Window.ClientBounds.Height);
            camera.SetViewport(v);
            camera.SetOrigin(new Vector2(v.Width / 2, v.Height / 2));

            foreach (var spriteInstance in animations.GetSprites("main"))
                spriteInstance.Position = camera.GetOrigin();
        };

        // ClockEvent flips the curve each time the timer elapses, so successive pulses alternate
        // between the rising and the falling curve.
        Clock = new PulseTimer(PulseCurve.Rising, PulseDirection.Backward, 1.5f);
        Clock.Elapsed = ClockEvent;
    }


    public override void Initialize()
    {
        this.font = mainGame.GetFont("align_b");

        this.animations = new AnimationManager(this.mainGame, 1);
        this.animations.SetSpriteBatch(MainGame.MainSpriteBatch);
        this.animations.SetCamera(this.camera);

        coinSprite = mainGame.Content.Load<AnimationLibrary.AnimatedSprite>(@"sprites\coin");
        coinSprite.SetTexture(mainGame.GetTexture(@"coin"));

        iconSprite = mainGame.Content.Load<AnimationLibrary.AnimatedSprite>(@"sprites\icon_legs");
        iconSprite.SetTexture(mainGame.GetTexture(@"icon_sprites"));

        SpawnCoin();
    }

    public override void UnloadContent()
    {
        RemoveCoin();
    }

    public override void Update(GameTime gameTime)
    {
        this.camera.Update(gameTime);

        this.animations.Update(gameTime);

        Clock.OnUpdate(gameTime.ElapsedGameTime.TotalSeconds);

        // Multiplying a Color scales every channel by the timer value, so the background
        // brightness follows the pulse.
        backgroundColor = new Color(50, 5, 5) * Clock.GetValue();
    }

    public override void Draw(GameTime gameTime)
    {
        var s = MainGame.MainSpriteBatch;
        s.Begin(SpriteSortMode.Deferred, BlendState.AlphaBlend);
        foreach (var spriteInstance in this.animations.GetSprites("main"))
            spriteInstance.Draw(MainGame.MainSpriteBatch);

        // The caption box is 200 wide and 50 high, centred horizontally on the origin with its top
        // at the origin; origin (400,300) gives the rectangle (300,300,200,50), and the text is
        // aligned to its bottom.
        SpriteBatchTextExtensions.DrawCenteredString(s, this.font, "...presenter, looking for Huntercoins", new Rectangle((int)camera.GetOrigin().X - 200/2, (int)camera.GetOrigin().Y, 200, 50), TextAlignment.Bottom, Color.White);
        s.End();

        base.Draw(gameTime);
    }

    /// <summary>
    /// Both instances loop, share layer 0 and the "main" group, and start at the camera origin,
    /// which is how Draw, the resize handler and RemoveCoin find them.
    /// </summary>
    public void SpawnCoin()
    {
        {
            AnimationLibrary.AnimatedSpriteInstance spriteInstance = this.iconSprite.CreateInstance();
            spriteInstance.Group = "main";
            spriteInstance.Loop = true;
            spriteInstance.Position = this.camera.GetOrigin();
            this.animations.AddInstance(0, spriteInstance);
            spriteInstance = null;
        }

        {
            AnimationLibrary.AnimatedSpriteInstance spriteInstance = this.coinSprite.CreateInstance();
            spriteInstance.Group = "main";
            spriteInstance.Position = this.camera.GetOrigin();
            spriteInstance.Loop = true;
            this.animations.AddInstance(0, spriteInstance);
            spriteInstance = null;
        }
    }

    public void RemoveCoin()
    {
        this.animations.RemoveGroup("main");
    }

    void ClockEvent(PulseTimer sw)
    {
        Clock.SetCurve(Clock.GetCurve() != PulseCurve.Rising ? PulseCurve.Rising : PulseCurve.Falling);
    }
}

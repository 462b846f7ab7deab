/*
 * Opens a radial menu rooted at a UI element at a given point, feeds it GUI mouse input while it
 * is open, and draws it inside the world camera's viewport. Show sets the root, opens the menu and
 * hovers at the opening point. Mouse moves hover it, and unhandled left clicks activate the
 * hovered item. Both are ignored when the pointer is over a visible GUI control. The mouse
 * handlers are attached in LoadContent, so no input reaches the menu before content is loaded.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using TomShane.Neoforce.Controls;

/// <summary>
/// Draws and drives a radial menu over the world view. Mouse events are acted on only while the
/// menu is open.
/// </summary>
public sealed class CursorOverlay : DrawableGameComponent
{
    public Vector2 position;

    /// <summary>
    /// Created in the constructor with a radius of 90 and an item size of 24, and kept for the
    /// component's lifetime; Show only re-roots and reopens it.
    /// </summary>
    private RadialMenu contextMenu;

    private MainGame game;

    private SpriteFont font;

    public CursorOverlay(MainGame game)
        : base(game)
    {
        this.game = game;
        contextMenu = new RadialMenu();
        contextMenu.SetRadius(90f);
        contextMenu.SetItemSize(24);
    }

    public override void Initialize()
    {
        base.Initialize();
    }

    public bool IsMenuOpen()
    {
        return contextMenu.IsOpen();
    }

    protected override void LoadContent()
    {
        MainGame.GuiManager.Input.MouseMove += OnMouseMove;
        MainGame.GuiManager.Input.MouseDown += OnMouseDown;
        font = game.GetFont(StringTable.GetString(-1916503527));
        base.LoadContent();
    }

    private void OnMouseDown(object sender, MouseEventArgs args)
    {
        // Only an unhandled left click reaches the menu, and only while it is open and the click lands
        // outside every visible GUI control.
        if (!contextMenu.IsOpen() || args.Button != MouseButton.Left || args.Handled)
        {
            return;
        }

        IEnumerable<Control> controls = MainGame.GuiManager.Controls;
        // GUI controls sit above the world view, so a click inside any visible control belongs to
        // that control and must not also trigger a menu item.
        if (controls.Any(delegate(Control control)
        {
            if (control.Visible)
            {
                return control.AbsoluteRect.Contains(args.Position);
            }

            return false;
        }))
        {
            return;
        }

        contextMenu.ActivateHovered();
    }

    private void OnMouseMove(object sender, MouseEventArgs args)
    {
        if (!contextMenu.IsOpen())
        {
            return;
        }

        IEnumerable<Control> controls = MainGame.GuiManager.Controls;
        if (controls.Any(delegate(Control control)
        {
            if (control.Visible)
            {
                return control.AbsoluteRect.Contains(args.Position);
            }

            return false;
        }))
        {
            return;
        }

        // Mouse positions are screen-relative, but Draw renders the menu inside the camera
        // viewport, so the viewport origin is subtracted. For example, a viewport at X=200 and a
        // mouse at X=350 hover at 150.
        Point point = new Point(args.Position.X - game.WorldScreen.GetCamera().GetViewport().X, args.Position.Y - game.WorldScreen.GetCamera().GetViewport().Y);
        contextMenu.HoverAt(point);
    }

    public void Show(UiElement element, Vector2 location)
    {
        base.Enabled = true;
        base.Visible = true;
        position = location;
        contextMenu.SetRoot(element);
        contextMenu.Open(position);
        // Setting hover at the opening point right away gives the menu a hover state before the
        // first mouse move arrives.
        contextMenu.HoverAt(new Point((int)position.X, (int)location.Y));
    }

    public void Hide()
    {
        contextMenu.Close();
    }

    public override void Draw(GameTime gameTime)
    {
        Viewport viewport = game.GraphicsDevice.Viewport;
        // The menu draws in viewport-local coordinates. The previous viewport is put back
        // afterwards so components drawn later still use the full screen.
        game.GraphicsDevice.Viewport = game.WorldScreen.GetCamera().GetViewport();
        contextMenu.Draw(MainGame.MainSpriteBatch, font);
        game.GraphicsDevice.Viewport = viewport;
    }

    public override void Update(GameTime gameTime)
    {
        if (gameTime == null)
        {
            throw new ArgumentNullException(StringTable.GetString(-1916503509));
        }

        // Advances the menu's own state once per frame; a null gameTime is rejected first.
        contextMenu.Update(gameTime);
    }
}

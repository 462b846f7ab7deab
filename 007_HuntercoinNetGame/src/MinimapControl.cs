/*
 * Draws a zoomable, draggable minimap of a HuntGrid through its own Camera, and lets clicks on it
 * steer the world screen's camera. Init limits that camera to the map's pixel size and loads the
 * marker textures, so it must run before DrawControl reads them. Right-button drags use the moving
 * flag, which OnMouseDown sets, OnMouseMove reads and OnMouseUp clears. The wheel zooms around the
 * cursor, keys step the view by one cell, and a left double-click centres the world camera.
 * DrawControl pauses the GUI renderer, draws the tile layers and the hunter, item, coin and crown
 * markers in camera space, then resumes the renderer. The three show flags choose which marker
 * kinds are drawn.
 */
#region

using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using TomShane.Neoforce.Controls;
using Rectangle = Microsoft.Xna.Framework.Rectangle;

#endregion

public sealed class MinimapControl : Container
{
    // Members
    private RasterizerState rasterizerState = new RasterizerState() { ScissorTestEnable = true };
    private HuntGrid map;
    private Camera camera;
    private MainGame game;
    /// <summary>
    /// True only while a right-button drag that began over the control is in progress; OnMouseMove
    /// pans instead of reporting the cursor cell while it is set.
    /// </summary>
    private bool moving = false;

    private Texture2D textureCrown;
    private Texture2D textureCrownWhite;
    private Texture2D textureFace;
    private Texture2D texture_eye;
    /// <summary>
    /// The three show flags start true and are read on every DrawControl call, so changing one
    /// takes effect on the next frame.
    /// </summary>
    private bool showHunters = true;
    private bool showItems = true;
    private bool showPlayers = true;

    public bool GetShowHunters()
    {
        return this.showHunters;
    }

    public void SetShowHunters(bool value)
    {
        this.showHunters = value;
    }

    public bool GetShowItems()
    {
        return this.showItems;
    }

    public void SetShowItems(bool value)
    {
        this.showItems = value;
    }

    public bool GetShowPlayers()
    {
        return this.showPlayers;
    }

    public void SetShowPlayers(bool value)
    {
        this.showPlayers = value;
    }

    // Methods
    public MinimapControl(MainGame game, HuntGrid map)
        : base(MainGame.GuiManager)
    {
        this.game = game;
        this.BackColor = Color.Black;
        this.map = map;
        // The setters are called again here, so every flag is explicitly true once construction
        // ends.
        this.SetShowHunters(true);
        this.SetShowItems(true);
        this.SetShowPlayers(true);
    }

    public override void Init()
    {
        // On resize the camera viewport follows the client rect and the camera origin is put at
        // the panel centre.
        this.Resize += (s, e) =>
        {
            // The handler reads this.camera when it fires, and the camera is only assigned a few
            // lines below.
            this.camera.SetViewport(new Viewport(this.ClientRect));
            this.camera.SetOrigin(new Vector2(this.Width / 2, this.Height / 2));
        };
        this.camera = new Camera(new Viewport(this.AbsoluteRect));
        // 1.0 lies above the 0.2 maximum set below, which then brings the zoom down to 0.2.
        this.camera.SetZoom(1.0f);
        this.camera.SetMinZoom(0.025f);
        this.camera.SetMaxZoom(0.2f);
        // Limits are in world pixels, covering the whole map from (0,0) to its pixel width and
        // height.
        this.camera.SetLimits(new Rectangle(0, 0, this.map.PixelWidth(), this.map.PixelHeight()));
        this.camera.SetOrigin(new Vector2(this.Width / 2, this.Height / 2));
        // The view starts centred on the middle of the map.
        this.camera.SetPosition(new Vector2(this.map.PixelWidth() / 2, this.map.PixelHeight() / 2));
        this.textureFace = this.game.GetTexture("FormHolder_face");
        this.textureCrown = this.game.GetTexture("FormHolder_crown");
        this.textureCrownWhite = this.game.GetTexture("FormHolder_crownWhite");
        this.texture_eye = this.game.GetTexture("FormHolder_eye");
        base.Init();
    }

    /// <summary>
    /// Builds a one-item context menu whose click runs ZoomToCrown.
    /// </summary>
    private void InitContextMenu()
    {
        this.ContextMenu = new ContextMenu(this.Manager);
        var goto_crown_menuitem = new MenuItem("goto_crown_menuitem");
        goto_crown_menuitem.Click += new TomShane.Neoforce.Controls.EventHandler(this.ZoomToCrown);
        this.ContextMenu.Items.Add(goto_crown_menuitem);
    }

    protected override void OnMouseDown(MouseEventArgs e)
    {
        if (e.Button == MouseButton.Right)
        {
            // A drag starts only when the press lands on the hovered control, so presses elsewhere
            // never pan the minimap.
            this.moving = this.Hovered;
        }
    }

    protected override void OnDoubleClick(TomShane.Neoforce.Controls.EventArgs e)
    {
        var a = e as MouseEventArgs;
        if (a.Button == MouseButton.Left)
        {
            // The click point is converted with the minimap camera, and the resulting world
            // position is passed unchanged to the world screen camera, which then moves to that
            // point.
            this.game.WorldScreen.GetCamera().SetPosition(this.camera.GetWorldPositionFromScreenPosition(new Vector2(a.Position.X, a.Position.Y)));
            a.Handled = true;
        }
    }

    protected override void OnMouseUp(MouseEventArgs e)
    {
        this.moving = false;
    }

    protected override void OnMouseOut(MouseEventArgs e)
    {
        this.Focused = false;
    }

    protected override void OnMouseMove(MouseEventArgs e)
    {
        if (this.moving)
        {
            var v = new Vector2(e.Difference.X, e.Difference.Y);
            // Dividing by zoom turns screen pixels into world units, and subtracting makes the map
            // follow the cursor; at zoom 0.1 a 5 px move to the right lowers the camera X by 50.
            this.camera.SetPosition(this.camera.GetPosition() - v / this.camera.GetZoom());
            this.Refresh();
        }
        else
        {
            int x;
            int y;
            // Without a drag, the world point under the cursor is turned into a cell, and its x
            // and y are shown in the world screen's cursor label.
            this.map.ToCell(this.camera.GetWorldPositionFromScreenPosition(new Vector2(e.Position.X, e.Position.Y)), out x, out y);
            this.game.WorldScreen.CursorLabel.Text = string.Format("{0} {1}", x, y);
        }
    }

    protected override void OnMouseScroll(MouseEventArgs e)
    {
        this.Focused = true;
        Vector2 pos = new Vector2(e.Position.X, e.Position.Y);
        // The zoom is anchored at the cursor. The world point under it is recorded, the zoom is
        // scaled by (1 ± increment), and the camera is shifted by the drift so that point stays
        // under the cursor. With zoom 0.1 and increment 0.1, a scroll up gives 0.11 and a scroll
        // down gives 0.09.
        Vector2 pre = this.camera.GetWorldPositionFromScreenPosition(pos);
        this.camera.SetZoom(this.camera.GetZoom() + (this.camera.GetZoom() * this.camera.GetZoomIncrement() * (e.ScrollDirection == MouseScrollDirection.Up ? 1 : -1)));
        Vector2 post = this.camera.GetWorldPositionFromScreenPosition(pos);
        float x = post.X - pre.X, y = post.Y - pre.Y;
        // The corrected position is truncated to whole world pixels.
        this.camera.SetPosition(new Vector2((int)(this.camera.GetPosition().X - x), (int)(this.camera.GetPosition().Y - y)));
        this.Refresh();
        // The direction stored in the shared event args is reversed before the event is marked
        // handled.
        e.ScrollDirection = e.ScrollDirection == MouseScrollDirection.Up ? MouseScrollDirection.Down : MouseScrollDirection.Up;
        e.Handled = true;
    }

    protected override void OnKeyPress(KeyEventArgs e)
    {
        // The event is marked handled up front and reset in the default branch, so unlisted keys
        // still propagate.
        e.Handled = true;
        switch (e.Key)
        {
            case Keys.Left:
            case Keys.A:
                // Each step is one cell scaled by 1/zoom; a 32 px cell at zoom 0.1 moves the
                // camera 320 world units. Left/A adds to X and Right/D subtracts, and Up/W and
                // Down/S do the same for Y.
                this.camera.SetPosition(this.camera.GetPosition() + new Vector2(this.map.CellWidth() / this.camera.GetZoom(), 0));
                break;
            case Keys.Right:
            case Keys.D:
                this.camera.SetPosition(this.camera.GetPosition() - new Vector2(this.map.CellWidth() / this.camera.GetZoom(), 0));
                break;
            case Keys.Up:
            case Keys.W:
                this.camera.SetPosition(this.camera.GetPosition() + new Vector2(0, this.map.CellHeight() / this.camera.GetZoom()));
                break;
            case Keys.Down:
            case Keys.S:
                this.camera.SetPosition(this.camera.GetPosition() - new Vector2(0, this.map.CellHeight() / this.camera.GetZoom()));
                break;
            default:
                e.Handled = false;
                break;
        }
        base.OnKeyPress(e);
    }

    protected override void DrawControl(Renderer renderer, Rectangle rect, GameTime gameTime)
    {
        base.DrawControl(renderer, rect, gameTime);

        // The GUI renderer's batch is ended so a separate SpriteBatch can be opened with the
        // camera transform and a viewport clipped to rect; renderer.Begin at the end restores the
        // GUI batch.
        renderer.End();
        var ept = this.map.GetCellsInView(this.camera);
        renderer.Manager.GraphicsDevice.Viewport = new Viewport(rect);
        renderer.SpriteBatch.Begin(SpriteSortMode.Deferred, BlendState.AlphaBlend, null, null, null, null, this.camera.GetTransform());
        int i;
        Cell t;
        Vector2 pos;
        int x, y;
        for (i = 0; i < ept.Count; i++)
        {
            t = ept[i];
            pos = t.GetPosition(false);
            x = (int)pos.X;
            y = (int)pos.Y;
            // Layer 0 of each visible cell is always drawn, and layers 1 and 2 are drawn on top
            // only when their frame value is nonzero.
            renderer.Draw(this.map.GetTileSheet().Texture, x, y, this.map.GetTileSheet().GetFrameRectangle(t.VisibilityValues[0]), Color.White);
            if (t.VisibilityValues[1] != 0)
            {
                renderer.Draw(this.map.GetTileSheet().Texture, x, y, this.map.GetTileSheet().GetFrameRectangle(t.VisibilityValues[1]), Color.White);
            }
            if (t.VisibilityValues[2] != 0)
            {
                renderer.Draw(this.map.GetTileSheet().Texture, x, y, this.map.GetTileSheet().GetFrameRectangle(t.VisibilityValues[2]), Color.White);
            }
        }
        // Marker sizes are divided by zoom so the icons keep their texture size on screen. Half of
        // the scaled size is subtracted to centre each marker on GetPosition(true); a 16 px face
        // at zoom 0.05 spans 320 world units with an offset of 160.
        Vector2 face_offset_pix = new Vector2(this.textureFace.Width / 2 / this.camera.GetZoom(), this.textureFace.Height / 2 / this.camera.GetZoom());
        int ws_face = (int)(this.textureFace.Width / this.camera.GetZoom()), hs_face = (int)(this.textureFace.Height / this.camera.GetZoom());
        Vector2 texture_eye_offset_pix = new Vector2(this.texture_eye.Width / 2 / this.camera.GetZoom(), this.texture_eye.Height / 2 / this.camera.GetZoom());
        int ws_texture_eye = (int)(this.texture_eye.Width / this.camera.GetZoom());
        int hs_texture_eye = (int)(this.texture_eye.Height / this.camera.GetZoom());
        float getZoom = this.camera.GetZoom();
        Vector2 textureCrownWhite_pix = new Vector2(this.textureCrownWhite.Width / getZoom / 2, this.textureCrownWhite.Height / getZoom / 2);
        int ws_textureCrownWhite = (int)(this.textureCrownWhite.Width / getZoom);
        int hs_textureCrownWhite = (int)(this.textureCrownWhite.Height / getZoom);
        int ws_textureCrown = (int)(this.textureCrown.Width / this.camera.GetZoom());
        int hs_textureCrown = (int)(this.textureCrown.Height / this.camera.GetZoom());

        if (this.GetShowHunters())
        {
            for (int ih = 0; ih < ept.Count; ih++)
            {
                Cell p = ept[ih];
                if (p.Hunters.Count > 0)
                {
                    Vector2 s_pos = Vector2.Subtract(p.GetPosition(true), face_offset_pix);
                    renderer.SpriteBatch.Draw(this.textureFace, new Rectangle((int)s_pos.X, (int)s_pos.Y, ws_face, hs_face), Color.White);
                }
            }
        }
        if (GetShowItems())
        { // Draw eyes
            for (int ih = 0; ih < ept.Count; ih++)
            {
                Cell p = ept[ih];
                if (p.HasItems)
                {
                    Vector2 s_v = Vector2.Subtract(p.GetPosition(true), texture_eye_offset_pix);
                    renderer.SpriteBatch.Draw(this.texture_eye, new Rectangle((int)s_v.X, (int)s_v.Y, ws_texture_eye, hs_texture_eye), Color.White);
                }
            }
        }
        if (GetShowPlayers())
        { // Draw crowns occupied zone
            for (int ih = 0; ih < ept.Count; ih++)
            {
                Cell p = ept[ih];
                // Any cell with a positive CoinValue gets the white crown marker.
                if (p.CoinValue > 0f)
                {
                    Vector2 s_v = Vector2.Subtract(p.GetPosition(true), textureCrownWhite_pix);
                    renderer.SpriteBatch.Draw(this.textureCrownWhite, new Rectangle((int)s_v.X, (int)s_v.Y, ws_textureCrownWhite, hs_textureCrownWhite), Color.White);
                }
            }
        }
        if (this.game.GameStatus.CrownInfo != null) // Draw crown
        {
            // The single crown marker is placed on the cell from CrownInfo and uses the white
            // crown's offset with the crown texture's own size.
            Vector2 l_p = Vector2.Subtract(this.map.GetCell(this.game.GameStatus.CrownInfo.X, this.game.GameStatus.CrownInfo.Y).GetPosition(true), textureCrownWhite_pix);
            renderer.SpriteBatch.Draw(this.textureCrown, new Rectangle((int)l_p.X, (int)l_p.Y, ws_textureCrown, hs_textureCrown), Color.White);
        }
        renderer.SpriteBatch.End();

        renderer.Begin(BlendingMode.None);
    }

    protected override void Update(Microsoft.Xna.Framework.GameTime gameTime)
    {
        // The camera is advanced every frame before the base container updates.
        this.camera.Update(gameTime);
        base.Update(gameTime);
    }

    public void MoveCameraTo(int x, int y)
    {
        // x and y are world pixel coordinates, not cell indices.
        this.camera.SetPosition(new Vector2(x, y));
    }

    private void ZoomToCrown(object sender, TomShane.Neoforce.Controls.EventArgs e)
    {
        // The camera is centred on the first selected cell: its index times the cell size, plus
        // half a cell. For example, cell (3,5) with 32 px cells gives (112, 176).
        this.camera.SetPosition(new Vector2(this.map.GetSelected()[0].GetX() * this.map.CellWidth() + this.map.CellWidth() / 2, this.map.GetSelected()[0].GetY() * this.map.CellHeight() + this.map.CellHeight() / 2));
    }
}

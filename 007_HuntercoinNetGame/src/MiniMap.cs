/*
 * Shows a scaled overview of the hunt grid as a GUI control. Init renders every cell's tile layers
 * once into a fixed texture of 3 pixels per cell. DrawControl stretches that texture over the
 * control and then draws markers for hunters, moving hunters, coin values and the crown position.
 * Markers come only from the cell list that RefreshVisibleTiles builds, so that method must run
 * after game state changes, or markers stay stale. Update keeps the scale from control pixels to
 * world pixels current, which double-click (camera jump) and mouse-move (coordinate label) use.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using System;
using System.Collections.Generic;
using TomShane.Neoforce.Controls;

public sealed class MiniMap : Container {
    private HuntGrid _grid;
    private MainGame _gameCore;

    private Texture2D _yourCrownMarker;
    private Texture2D _crownInfoMarker;
    private Texture2D _eventMarker;
    private Texture2D _hunterMarker;
    private Texture2D _staticMapCache;

    /// <summary>
    /// World pixels per control pixel. CacheMap first sets them against the cache texture, and
    /// Update then sets them against the control size.
    /// </summary>
    private float _scaleX;
    private float _scaleY;
    private bool _showMarkers;
    private bool _showRoutes;
    private bool _showTimers;
    /// <summary>
    /// Pixels per grid cell in the cached map: a 100 × 80 grid gives a 300 × 240 texture.
    /// </summary>
    private int _baseMapCacheScale = 3;
    /// <summary>
    /// Cells that have hunters, moving hunters or coin; rebuilt only by RefreshVisibleTiles.
    /// </summary>
    private List<Cell> _eventTiles = new List<Cell>();

    public MiniMap(MainGame g, HuntGrid k) : base(MainGame.GuiManager) {
        _gameCore = g;
        BackColor = Color.Black;
        _grid = k;

        SetShowMarkers(true);
        SetShowRoutes(true);
        SetShowTimers(true);
    }

    public Texture2D GetMapTexture() {
        return _staticMapCache;
    }

    public bool GetShowMarkers() {
        return _showMarkers;
    }

    public void SetShowMarkers(bool value) {
        _showMarkers = value;
    }

    public bool GetShowRoutes() {
        return _showRoutes;
    }

    public void SetShowRoutes(bool value) {
        _showRoutes = value;
    }

    public bool GetShowTimers() {
        return _showTimers;
    }

    public void SetShowTimers(bool value) {
        _showTimers = value;
    }

    public override void Init() {
        _yourCrownMarker = _gameCore.GetTexture("yourCrownMarker");
        _crownInfoMarker = _gameCore.GetTexture("crownInfoMarker");
        _hunterMarker = _gameCore.GetTexture("hunterMarker");
        _eventMarker = _gameCore.GetTexture("eventMarker");

        // Builds the static map here, so GetMapTexture returns null until Init has run.
        CacheMap();
        base.Init();
    }

    protected override void OnDoubleClick(TomShane.Neoforce.Controls.EventArgs e) {
        MouseEventArgs mea = e as MouseEventArgs;
        if (mea.Button != MouseButton.Left) return;

        // Turns control pixels into world pixels; with _scaleX at 4, a click at X 50 moves the
        // camera to world X 200.
        int x = (int)Math.Round(_scaleX * mea.Position.X, 0);
        int y = (int)Math.Round(_scaleY * mea.Position.Y, 0);


        _gameCore.WorldScreen.GetCamera().SetPosition(new Vector2(x, y));
        mea.Handled = true;
    }

    protected override void OnMouseMove(MouseEventArgs e) {
        int x = (int)Math.Round(_scaleX * e.Position.X, 0);
        int y = (int)Math.Round(_scaleY * e.Position.Y, 0);

        Vector2 position = _grid.ClampToGrid(new Vector2(x, y));
        _gameCore.WorldScreen.CursorLabel.Text = string.Format("X:{0}, Y:{1}", (int)position.X, (int)position.Y);
        
    }

    /// <summary>
    /// Each cell's world pixel position is divided by the scale to find its 3 × 3 block in the
    /// cache. Layer 0 is always drawn, and layers 1 and 2 only when nonzero, back to front over the
    /// same rectangle.
    /// </summary>
    private void CacheMap() {
        int width = _grid.Width() * _baseMapCacheScale;
        int height = _grid.Height() * _baseMapCacheScale;

        RenderTarget2D mapCache = new RenderTarget2D(_gameCore.GraphicsDevice, width, height);
        mapCache.GraphicsDevice.SetRenderTarget(mapCache);
        SpriteBatch sB = MainGame.MainSpriteBatch;
        sB.Begin(SpriteSortMode.Deferred, BlendState.AlphaBlend);

        _scaleX = _grid.PixelWidth() / (float)width;
        _scaleY = _grid.PixelHeight() / (float)height;

        for (short x = 0; x < _grid.Width(); x++) {
            for (short y = 0; y < _grid.Height(); y++) {
                Cell t = _grid.GetCell(x, y);
                Vector2 pos = t.GetPosition(false);
                int xC = (int)(pos.X / _scaleX);
                int yC = (int)(pos.Y / _scaleY);

                Rectangle destination = new Rectangle(xC, yC, _baseMapCacheScale, _baseMapCacheScale);
                sB.Draw(_grid.GetTileSheet().Texture, destination, _grid.GetTileSheet().GetFrameRectangle(t.VisibilityValues[0]), Color.White);
                if(t.VisibilityValues[1] != 0) {
                    sB.Draw(_grid.GetTileSheet().Texture, destination, _grid.GetTileSheet().GetFrameRectangle(t.VisibilityValues[1]), Color.White);
                }
                if (t.VisibilityValues[2] != 0) {
                    sB.Draw(_grid.GetTileSheet().Texture, destination, _grid.GetTileSheet().GetFrameRectangle(t.VisibilityValues[2]), Color.White);
                }
            }
        }

        sB.End();
        // The pixels are copied into a plain Texture2D so that the render target can be disposed
        // straight after; the batch is ended and the back buffer restored before the copy.
        mapCache.GraphicsDevice.SetRenderTarget(null);
        Color[] backBuffer = new Color[mapCache.Width * mapCache.Height];
        mapCache.GetData(backBuffer);
        _staticMapCache = new Texture2D(mapCache.GraphicsDevice, mapCache.Width, mapCache.Height);
        _staticMapCache.SetData(backBuffer);
        backBuffer = null;
        mapCache.Dispose();
        mapCache = null;
    }

    /// <summary>
    /// Runs each frame so that resizing the control keeps clicks and markers lined up with the map.
    /// </summary>
    protected override void Update(GameTime gameTime) {
        base.Update(gameTime);
        _scaleX = _grid.PixelWidth() / (float)Width;
        _scaleY = _grid.PixelHeight() / (float)Height;
    }

    protected override void DrawControl(Renderer renderer, Rectangle rect, GameTime gameTime) {
        base.DrawControl(renderer, rect, gameTime);
        renderer.Draw(_staticMapCache, rect, Color.White);
        renderer.End();

        renderer.SpriteBatch.Begin(SpriteSortMode.Deferred, BlendState.AlphaBlend);
        // The viewport is set to the control's rectangle, so marker coordinates below are relative
        // to the control, not the screen.
        Manager.GraphicsDevice.Viewport = new Viewport(rect);

        float ratioX = (float)Width / (float)Height;
        float ratioY = (float)Height / (float)Width;
        Vector2 scale = new Vector2(_scaleX, _scaleY);
        // Marker size follows the control's aspect ratio: a 200 × 100 control gives ratioX 2 and
        // ratioY 0.5, so markers 16 × 4 px.
        int markerSizeX = (int)Math.Round(8f * ratioX, 0);
        int markerSizeY = (int)Math.Round(8f * ratioY, 0);

        int x, y;
        int iSizeX = markerSizeX;
        int iSizeY = markerSizeY;
        int eSizeX = markerSizeX;
        int eSizeY = markerSizeY;
        int yCSizeX = markerSizeX;
        int yCSizeY = markerSizeY;
        y = x = 20;
        Vector2 heroMarkerOffset = new Vector2(eSizeX / 2, eSizeY / 2);
        Vector2 iOffset = new Vector2(iSizeX / 2, iSizeY / 2);
        // Half of the fixed 20 × 20 crown-info marker, used to centre it; eOffset is recomputed
        // for each coin cell below.
        Vector2 yCOffset = new Vector2(x / 2, y / 2);
        Vector2 eOffset = new Vector2(yCSizeX / 2, yCSizeY / 2);

        // Draw dynamic map elements.
        for (int i = 0; i < _eventTiles.Count; i++) {
            Cell tile = _eventTiles[i];

            if (GetShowMarkers() && tile.Hunters.Count > 0) {
                Vector2 ePosition = Vector2.Subtract((tile.GetPosition(true) / scale), heroMarkerOffset);
                renderer.SpriteBatch.Draw(_hunterMarker, new Rectangle((int)ePosition.X, (int)ePosition.Y, eSizeX, eSizeY), Color.White);
            }

            if (GetShowRoutes() && tile.HasMovingHunters) {
                Vector2 iPosition = Vector2.Subtract((tile.GetPosition(true) / scale), iOffset);
                renderer.SpriteBatch.Draw(_eventMarker, new Rectangle((int)iPosition.X, (int)iPosition.Y, iSizeX, iSizeY), Color.White);
            }

            if (GetShowTimers() && tile.CoinValue > 0) {
                // Subtracts 90 until the count is at most 100. For CoinValue 2500: 250 → 160 → 70.
                // The marker is then round(71 × ratioX) pixels square.
                float crownCount = tile.CoinValue / 10f;
                for (; crownCount > 100f; crownCount -= 90f) {
                }

                yCSizeX = yCSizeY = (int)Math.Round(((1f + crownCount) * ratioX), 0);
                eOffset = new Vector2(yCSizeX / 2, yCSizeY / 2);
                Vector2 yCPosition = Vector2.Subtract((tile.GetPosition(true) / scale), eOffset);
                renderer.SpriteBatch.Draw(_yourCrownMarker, new Rectangle((int)yCPosition.X, (int)yCPosition.Y, yCSizeX, yCSizeY), Color.White);
            }
        }

        // Drawn last, so the crown-info marker sits above any cell markers at the same spot.
        if (_gameCore.GameStatus.CrownInfo != null) {
            Vector2 yCPosition = Vector2.Subtract(_grid.GetCell(_gameCore.GameStatus.CrownInfo.X, _gameCore.GameStatus.CrownInfo.Y).GetPosition(true) / scale, yCOffset);
            renderer.SpriteBatch.Draw(_crownInfoMarker, new Rectangle((int)yCPosition.X, (int)yCPosition.Y, x, y), Color.White);
        }

        renderer.SpriteBatch.End();

        // Reopens the renderer that was ended above, so the control's drawing code carries on with
        // the renderer open.
        renderer.Begin(BlendingMode.None);
    }

    /// <summary>
    /// Scans the whole grid, so the cost grows with width × height; call it when hunter or coin
    /// state changes, not every frame.
    /// </summary>
    public void RefreshVisibleTiles() {
        _eventTiles.Clear();

        for (short x = 0; x < _grid.Width(); x++) {
            for (short y = 0; y < _grid.Height(); y++) {
                Cell tile = _grid.GetCell(x, y);
                if (tile.Hunters.Count > 0 || tile.HasMovingHunters || (tile.CoinValue > 0)) {
                    _eventTiles.Add(tile);
                }
            }
        }
    }
}

/*
 * Keeps a list of PathVisualizer overlays and draws them in world-camera space over the world
 * screen. AddPath and RemovePathsNamed keep one entry per label. PruneFinishedPaths matches each
 * label to a hunter in GameStatus; it rebuilds the paths of live hunters from their current
 * waypoints and drops those whose hunter is gone. Draw swaps the device viewport to the world
 * camera's viewport for the duration of the batch and restores it afterwards.
 */
#region

using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

#endregion

public sealed class PathOverlayComponent : DrawableGameComponent
{
    // Members
    private MainGame game;
    private List<PathVisualizer> paths;
    private SpriteFont toolTipFont;
    private int? selectedIndex;

    // Methods
    public PathOverlayComponent(MainGame game)
        : base(game)
    {
        this.game = game;
        this.paths = new List<PathVisualizer>();
    }

    public int? GetSelectedIndex()
    {
        return this.selectedIndex;
    }

    public void SetSelectedIndex(int? selectedIndex)
    {
        this.selectedIndex = selectedIndex;
    }

    public override void Initialize()
    {
        base.Initialize();
        this.toolTipFont = this.game.GetFont("ToolTipFont");
    }

    public override void Draw(GameTime gameTime)
    {
        // Nothing is drawn until a world screen exists, because the camera, viewport and transform
        // all come from it.
        if (this.game.WorldScreen == null)
        {
            return;
        }
        var viewPortOld = this.game.GraphicsDevice.Viewport;
        this.game.GraphicsDevice.Viewport = this.game.WorldScreen.GetCamera().GetViewport();
        SpriteBatch spriteBatch = MainGame.MainSpriteBatch;
        spriteBatch.Begin(SpriteSortMode.Deferred, BlendState.AlphaBlend, null, null, null, null, this.game.WorldScreen.GetCamera().GetTransform());
        float zoom = this.game.WorldScreen.GetCamera().GetZoom();
        for (int i = 0; i < this.paths.Count; i++)
        {
            // Each visualizer receives this component, the tooltip font and the current zoom, so
            // it can scale its own drawing.
            this.paths[i].Draw(this, gameTime, spriteBatch, this.toolTipFont, zoom);
        }
        spriteBatch.End();
        // The previous viewport is restored so later components draw with their own viewport.
        this.game.GraphicsDevice.Viewport = viewPortOld;
        base.Draw(gameTime);
    }

    public void PruneFinishedPaths()
    {
        // The loop walks backwards so RemoveAt does not shift entries that have not been visited
        // yet.
        for (int i = this.paths.Count - 1; i >= 0; i--)
        {
            PathVisualizer path = this.paths[i];
            HuntercoinNetGame.Entity.Hunter h = null;
            switch (path.Mode)
            {
                case PathVisualizer.PathViewMode.Normal:
                case PathVisualizer.PathViewMode.MoveAction:
                case PathVisualizer.PathViewMode.TransferAction:
                    h = this.game.GameStatus.FindHunter(path.Label);
                    // For these modes the label is the hunter name. A hunter that is missing or
                    // has no waypoints loses its path; otherwise the path is rebuilt from the
                    // hunter's current waypoints, so it follows the hunter's moves.
                    if (h == null || h.Waypoints == null) // deleted hunter
                    { // clean tracks
                        this.paths.RemoveAt(i);
                    }
                    else
                    {
                        this.paths[i] = h.GetPath(this.game.MapController.GetMap(), this.game.WorldScreen.PathBuilder, null);
                    }
                    break;
                case PathVisualizer.PathViewMode.MyQueued:
                    // Queued and pending labels carry the state wrapped in '#'. Removing
                    // "#Queued#" turns "#Queued#hunterA" into "hunterA" for the lookup. These
                    // paths are only dropped, never rebuilt, and paths in any other mode are left
                    // untouched.
                    h = this.game.GameStatus.FindHunter(path.Label.Replace("#" + MapItemCollection.ItemState.Queued.ToString() + "#", string.Empty));
                    if (h == null) // deleted hunter
                    { // clean tracks
                        this.paths.RemoveAt(i);
                    }
                    break;
                case PathVisualizer.PathViewMode.MyPending:
                    h = this.game.GameStatus.FindHunter(path.Label.Replace("#" + MapItemCollection.ItemState.Pending.ToString() + "#", string.Empty));
                    if (h == null) // deleted hunter
                    { // clean tracks
                        this.paths.RemoveAt(i);
                    }
                    break;
            }
        }
    }

    public void AddPath(PathVisualizer path)
    {
        // A null path is ignored; otherwise any path with the same label is replaced rather than
        // duplicated.
        if (path == null)
        {
            return;
        }
        RemovePathsNamed(path.Label);
        this.paths.Add(path);
    }

    public void RemovePathsNamed(string forHunter)
    {
        // Only the first match is removed; AddPath relies on this to keep at most one path per
        // label.
        var p = this.paths.FirstOrDefault(i => i.Label == forHunter);
        if (p != null)
        {
            this.paths.Remove(p);
        }
    }

    public void RemovePathsOfKind(PathVisualizer.PathViewMode type)
    {
        // Unlike RemovePathsNamed, this removes every path of the given mode.
        this.paths.RemoveAll(i => i.Mode == type);
    }

    public bool HasPathNamed(string forHunter)
    {
        return this.paths.Exists(i => i.Label == forHunter);
    }

    public PathVisualizer FindPathNamed(string forHunter)
    {
        string fh = forHunter;
        // Returns null when no path has that label.
        return this.paths.FirstOrDefault(i => i.Label == fh);
    }

    public void ClearPaths()
    {
        this.paths.Clear();
    }
}

/*
 * Runs the main map scene. It draws the visible grid cells, tracks a camera that the user pans by
 * right-dragging and zooms with the wheel around the cursor, and turns map clicks into tile
 * selection or hunter moves. Pooled animated markers show own, friendly, targeted and life cells.
 * Their scale and lift are recomputed whenever the zoom changes. Toolbar toggles and team
 * visibility flags feed RefreshTileStates, which precomputes a per-cell render state that the two
 * passes in Draw read. Initialize must run before LoadContent or any zoom, since both rely on the
 * camera, sprites and instances it creates.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using TomShane.Neoforce.Controls;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Mithril.Core.EventAggregator;
using AnimationLibrary;
using Point = Microsoft.Xna.Framework.Point;
using HuntercoinNetGame.Entity;
using HuntercoinNetGame.Windows;

public sealed class GameplayScreen : GameScene, IEventHandler<TargetedHunterAddedEvent>, IEventHandler<TargetedHunterRemovedEvent>, IEventHandler<HunterSelectedEvent>, IEventHandler
{
    #region Private Fields
    /// <summary>
    /// Screen pixels that a right-button move must exceed on either axis, in a single move event,
    /// before it starts a camera drag.
    /// </summary>
    const int minScrollMove = 5;
    private IPublishers eventPublisher = EventAggregator.Default;
    /// <summary>
    /// One toggle button per team, indexed by the integer value of PlayerColor. AddTeamButton fills
    /// each slot, and SetTeamVisible expects all four to be set.
    /// </summary>
    UiElement[] buttonsTroopsSelector = new UiElement[4];

    /// <summary>
    /// Shared 64 by 64 frame sheet for every toolbar button. The frame numbers passed to each
    /// UiElement index into it.
    /// </summary>
    private SpriteSheet buttonSheet;
    private UiElement toolbar;
    private UiElement teamPanel;
    private UiElement allTeamsButton;
    private UiElement detailsButton;
    private UiElement namesButton;
    private UiElement highlightButton;

    private HuntGrid grid;
    public GameBrowserForm BrowserForm;
    private AnimationManager animations;
    /// <summary>
    /// Per-team visibility, indexed like PlayerColor. RefreshTileStates and the name pass in Draw
    /// read it, and SetTeamFlag writes it.
    /// </summary>
    private bool[] teamVisible;

    //Drawn windows.
    List<GUIWindow> windows = new List<GUIWindow>();
    /// <summary>
    /// Shared show or hide state that ToggleWindows flips and applies to every window in the
    /// windows list.
    /// </summary>
    private Boolean visible = true;

    public CrownSideWindow MinimapWindow;
    /// <summary>
    /// Readout in the bar under the map, where the minimaps write the cell under the mouse.
    /// </summary>
    public Label CursorLabel;
    /// <summary>
    /// Set once a right-button drag passes minScrollMove. While set, mouse moves pan the camera
    /// instead of tracking the cell, and the MouseUp handler clears it.
    /// </summary>
    private bool mouseDragging;
    public PathFinder PathFinder;
    public LinePathBuilder PathBuilder;

    //Animations and animated meshes.
    private AnimatedSprite tileSelectionSprite, effectSprite, hunterHighlightSprite, auxiliarySprite, markerSprite, heartSeekerSprite;
    /// <summary>
    /// Long-lived instances created once in Initialize and moved around rather than recreated. They
    /// are parked at (-100, -100) while unused.
    /// </summary>
    private AnimatedSpriteInstance selectedTileInstance, hoverTileInstance, originInstance, destinationInstance, heartSeekerInstance;

    /// <summary>
    /// Each marker list keeps the instances it owns in the animation manager. Every instance's Tag
    /// holds its Cell, so the reposition methods can recompute its place after a zoom.
    /// </summary>
    List<AnimatedSpriteInstance> ownHunterSprites = new List<AnimatedSpriteInstance>();
    List<AnimatedSpriteInstance> friendlyHunterSprites = new List<AnimatedSpriteInstance>();
    List<AnimatedSpriteInstance> foeHunterSprites = new List<AnimatedSpriteInstance>();
    List<AnimatedSpriteInstance> lifeSprites = new List<AnimatedSpriteInstance>();

    /// <summary>
    /// Upward lift of the origin and destination markers above their tile. HandleCameraZoom
    /// recomputes it from the zoom.
    /// </summary>
    Vector2 originOffsetPosition;
    /// <summary>
    /// Zoom anchor in viewport-relative screen coordinates, set by ZoomAt.
    /// </summary>
    Vector2 originPosition;
    /// <summary>
    /// World point that lay under originPosition before the zoom. The zoom handlers shift the
    /// camera so it stays under that screen point.
    /// </summary>
    Vector2 mouseStartDragPosition;

    private Camera camera;

    //Sprite sheets
    private SpriteSheet hunterSheet;
    private SpriteSheet iconSheet;
    private Texture2D crownTexture;
    private Texture2D heartTexture;
    private Texture2D killedTexture;
    private Texture2D lifeTexture;

    //Font and text
    SpriteFont tileFont;
    SpriteFont fontBig;

    //Screen
    private Viewport mapViewport, fullViewport;
    /// <summary>
    /// Millisecond time of the last single click. Zero means no click is waiting to be paired into
    /// a double click.
    /// </summary>
    private long lastClickTime = 0;
    /// <summary>
    /// Button of the last single click. A double click needs the same button again.
    /// </summary>
    MouseButton clickButton = MouseButton.None;

    //Data
    ClientGameStatus gameStatus;
    #endregion Private Fields

    /// <summary>
    /// Wires this screen to the event aggregator and stores its collaborators. It marks all four
    /// teams visible. Camera and sprites are not built here but in Initialize.
    /// </summary>
    public GameplayScreen(MainGame game, HuntGrid map, GameBrowserForm browserForm, ClientGameStatus status, AnimationManager animationManager)
        : base(game)
    {
        //Initialization
        Subscribe();
        this.grid = map;
        SetGameStatus(status);
        this.BrowserForm = browserForm;
        this.animations = animationManager;
        backgroundColor = Color.Black;
        teamVisible = new bool[] { true, true, true, true };

        // On window resize the viewports are rebuilt and the camera is re-centred on the new map
        // area. The handler relies on camera, which only exists after Initialize.
        game.Window.ClientSizeChanged += (sender, e) =>
            {
                RefreshViewports();
                camera.SetViewport(mapViewport);
                camera.SetOrigin(new Vector2(mapViewport.Width / 2, mapViewport.Height / 2));
            };
    }

    /// <summary>
    /// Registers this screen for the three event types it handles, from any publisher.
    /// </summary>
    void Subscribe()
    {
        eventPublisher.FromAny().Where<TargetedHunterAddedEvent>().Notify(this);
        eventPublisher.FromAny().Where<TargetedHunterRemovedEvent>().Notify(this);
        eventPublisher.FromAny().Where<HunterSelectedEvent>().Notify(this);
    }

    /// <summary>
    /// Removes every registration of this screen with the aggregator in one call.
    /// </summary>
    void Unsubscribe()
    {
        eventPublisher.FromAny().UnregisterTarget(this);
    }

    #region Event Handling

    /// <summary>
    /// A selected hunter moves the hover and destination markers onto its cell. A null hunter hides
    /// them.
    /// </summary>
    public void Handle(HunterSelectedEvent e)
    {
        if (e.GetHunter() != null)
        {
            ShowHoverMarker(e.GetHunter().Hunter.x, e.GetHunter().Hunter.y);
            return;
        }
        HideHoverMarker();
    }

    /// <summary>
    /// Adds a red target marker for the hunter's cell unless one already exists.
    /// </summary>
    public void Handle(TargetedHunterAddedEvent e)
    {
        OnHunterTargeted(e.GetTargetedHunter().Hunter);
    }

    /// <summary>
    /// Removes the cell's target marker once no targeted hunter remains there.
    /// </summary>
    public void Handle(TargetedHunterRemovedEvent e)
    {
        OnHunterRemoved(e.GetRemovedHunter().Hunter);
    }

    #endregion Event Handling

    #region Hunter Sprites

    /// <summary>
    /// Runs after each zoom change. It re-anchors the camera on the zoom point, then rescales and
    /// re-lifts every zoom-dependent marker. Marker scale is 1 / zoom, so a marker keeps roughly
    /// the same on-screen size.
    /// </summary>
    private void HandleCameraZoom(object sender, System.EventArgs e)
    {
        Vector2 displacementInScreenPosition = camera.GetWorldPositionFromScreenPosition(originPosition);
        float xDifference = displacementInScreenPosition.X - mouseStartDragPosition.X;
        float yDifference = displacementInScreenPosition.Y - mouseStartDragPosition.Y;
        camera.SetPosition(new Vector2((int)(camera.GetPosition().X - xDifference), (int)(camera.GetPosition().Y - yDifference)));

        // The lift is 25 / clamp(zoom, min, 1). At zoom 0.5 it is 50 world pixels, and at zoom 2
        // the clamp holds it at 25.
        originOffsetPosition = new Vector2(0f, 25f / MathHelper.Clamp(GetCamera().GetZoom(), GetCamera().GetMinZoom(), 1f));
        originInstance.Scale = 1f / GetCamera().GetZoom();
        originInstance.Position = selectedTileInstance.Position - originOffsetPosition;

        destinationInstance.Scale = 1f / GetCamera().GetZoom();
        destinationInstance.Position = hoverTileInstance.Position - originOffsetPosition;

        RepositionHunterSprites();
        RepositionLifeSprites();
        PositionHeartSeeker();
    }

    /// <summary>
    /// Unregisters each instance from the manager before emptying the list, so no orphaned sprites
    /// keep drawing.
    /// </summary>
    private void ClearInstances(AnimationManager manager, List<AnimatedSpriteInstance> instances)
    {
        for (int i = 0; i < instances.Count; i++)
        {
            manager.RemoveInstance(instances[i]);
        }
        instances.Clear();
    }

    /// <summary>
    /// Throws away all own, friendly and foe markers and rebuilds them from the current cell flags.
    /// Each cell gets at most one marker, lifted by 12.5 / clamp(zoom, min, 1). Own and friendly
    /// markers go on layer 2 of game.Animations. Target markers go on layer 1 through
    /// AddTargetMarker.
    /// </summary>
    public void RebuildHunterSprites()
    {
        AnimationManager manager = game.Animations;
        Vector2 offset = new Vector2(0f, 12.5f / MathHelper.Clamp(GetCamera().GetZoom(), GetCamera().GetMinZoom(), 1f));
        ClearInstances(manager, ownHunterSprites);
        ClearInstances(manager, friendlyHunterSprites);
        ClearInstances(manager, foeHunterSprites);
        for (int row = 0; row < grid.Height(); row++)
        {
            for (int column = 0; column < grid.Width(); column++)
            {
                Cell cell = grid.rows[row].Entries[column];
                // The else-if chain gives own cells priority. A cell that is both own and targeted
                // shows only the white own marker.
                if (cell.IsOwn)
                {
                    AnimatedSpriteInstance instance = markerSprite.CreateInstance();
                    instance.Scale = 0.6f / GetCamera().GetZoom();
                    instance.Tint = Color.White;
                    instance.StateName = StringTable.Get(-1916508202);
                    instance.Position = cell.GetPosition(true) - offset;
                    instance.Tag = cell;
                    ownHunterSprites.Add(instance);
                    manager.AddInstance(2, instance);
                }
                else if (cell.HasFriendly)
                {
                    // Takes the first hunter in the cell whose player is friendly, and looks up
                    // that player's label for a tint.
                    Hunter friendly = cell.Hunters.FirstOrDefault(hunter => hunter.Player.IsFriendlyPlayer);
                    LabelEntry label = GetGameStatus().GamePlayerManager.GetPlayer(friendly.Player.FriendlyPlayerDetail.User);
                    AnimatedSpriteInstance instance = markerSprite.CreateInstance();
                    instance.Scale = 0.6f / GetCamera().GetZoom();
                    // Without a label for that user the marker falls back to green.
                    if (label != null)
                        instance.Tint = label.GetTint();
                    else
                        instance.Tint = Color.Green;
                    instance.StateName = StringTable.Get(-1916508202);
                    instance.Position = cell.GetPosition(true) - offset;
                    instance.Tag = cell;
                    friendlyHunterSprites.Add(instance);
                    manager.AddInstance(2, instance);
                }
                else if (cell.IsTargeted)
                {
                    AddTargetMarker(cell, offset);
                }
            }
        }
    }

    /// <summary>
    /// Keeps existing markers on their cells after a zoom. Friendly and foe markers are nudged one
    /// pixel left and right of own markers. Scale here is 0.5 / zoom, while the rebuild creates
    /// them at 0.6 / zoom.
    /// </summary>
    private void RepositionHunterSprites()
    {
        Vector2 ownOffset = new Vector2(0f, 12.5f / MathHelper.Clamp(GetCamera().GetZoom(), GetCamera().GetMinZoom(), 1f));
        Vector2 friendlyOffset = new Vector2(-1f, 12.5f / MathHelper.Clamp(GetCamera().GetZoom(), GetCamera().GetMinZoom(), 1f));
        Vector2 foeOffset = new Vector2(1f, 12.5f / MathHelper.Clamp(GetCamera().GetZoom(), GetCamera().GetMinZoom(), 1f));
        for (int i = 0; i < ownHunterSprites.Count; i++)
        {
            AnimatedSpriteInstance instance = ownHunterSprites[i];
            instance.Scale = 0.5f / GetCamera().GetZoom();
            instance.Position = ((Cell)instance.Tag).GetPosition(true) - ownOffset;
        }
        for (int i = 0; i < friendlyHunterSprites.Count; i++)
        {
            AnimatedSpriteInstance instance = friendlyHunterSprites[i];
            instance.Scale = 0.5f / GetCamera().GetZoom();
            instance.Position = ((Cell)instance.Tag).GetPosition(true) - friendlyOffset;
        }
        for (int i = 0; i < foeHunterSprites.Count; i++)
        {
            AnimatedSpriteInstance instance = foeHunterSprites[i];
            instance.Scale = 0.5f / GetCamera().GetZoom();
            instance.Position = ((Cell)instance.Tag).GetPosition(true) - foeOffset;
        }
    }

    /// <summary>
    /// Searches the target group for an instance tagged with this cell first, so repeated target
    /// events for hunters on one cell produce a single marker.
    /// </summary>
    private void OnHunterTargeted(Hunter hunter)
    {
        Cell cell = grid.GetCell(hunter.x, hunter.y);
        AnimatedSpriteInstance existing = ListHelpers.FirstOrDefault<AnimatedSpriteInstance>(animations.FindInstances(StringTable.Get(-1916508182), cell));
        if (existing == null)
        {
            Vector2 offset = new Vector2(0f, 12.5f / MathHelper.Clamp(GetCamera().GetZoom(), GetCamera().GetMinZoom(), 1f));
            AddTargetMarker(cell, offset);
        }
    }

    /// <summary>
    /// The marker is kept while the cell is still targeted, because another targeted hunter may
    /// share the cell. Otherwise it leaves both the manager and foeHunterSprites.
    /// </summary>
    private void OnHunterRemoved(Hunter hunter)
    {
        Cell cell = grid.GetCell(hunter.x, hunter.y);
        if (!cell.IsTargeted)
        {
            AnimatedSpriteInstance existing = ListHelpers.FirstOrDefault<AnimatedSpriteInstance>(animations.FindInstances(StringTable.Get(-1916508182), cell));
            if (existing != null)
            {
                animations.RemoveInstance(existing);
                foeHunterSprites.Remove(existing);
            }
        }
    }

    /// <summary>
    /// Creates a red marker tagged with the cell and put in the target group, which is what
    /// OnHunterTargeted and OnHunterRemoved search by. It is tracked in foeHunterSprites so zoom
    /// repositioning moves it.
    /// </summary>
    private void AddTargetMarker(Cell cell, Vector2 offset)
    {
        AnimatedSpriteInstance instance = markerSprite.CreateInstance();
        instance.Scale = 0.6f / GetCamera().GetZoom();
        instance.Tint = Color.Red;
        instance.StateName = StringTable.Get(-1916508202);
        instance.Position = cell.GetPosition(true) - offset;
        instance.Tag = cell;
        instance.Group = StringTable.Get(-1916508182);
        foeHunterSprites.Add(instance);
        animations.AddInstance(1, instance);
    }

    /// <summary>
    /// Recomputes every cell's TileRenderState from its data, the toolbar toggles, teamVisible and
    /// the current zoom. Draw only reads these flags, so any change to toggles, visibility or zoom
    /// must be followed by this call.
    /// </summary>
    public void RefreshTileStates()
    {
        for (int row = 0; row < grid.Height(); row++)
        {
            for (int column = 0; column < grid.Width(); column++)
            {
                Cell cell = grid.rows[row].Entries[column];
                TileRenderState renderState = cell.RenderState;
                // Reset clears the previous state so flags from an earlier refresh cannot linger.
                renderState.Reset();
                renderState.showItems = cell.HasItems && detailsButton.IsToggled();
                renderState.showDeaths = cell.HasSpawnCoin && highlightButton.IsToggled();
                bool anyMark = false;
                for (int team = 0; team < 4; team++)
                {
                    // && binds before ||. A team is marked when it is visible and has hunters
                    // here, or whenever the cell has an own, friendly or target flag for it, even
                    // if the team is hidden.
                    if (teamVisible[team] && cell.HunterCounts[team] > 0 || (cell.OwnTeams[team] || cell.FriendlyTeams[team] || cell.TargetTeams[team]))
                    {
                        renderState.teamMarks[team] = true;
                        anyMark = true;
                    }
                }
                for (int i = 0; i < cell.Hunters.Count; i++)
                {
                    Hunter hunter = cell.Hunters[i];
                    int color = hunter.Player.color;
                    // Only the first hunter of each colour sets the frame, while the slot still
                    // holds -1. The frame is 8 * colour plus dir - 1 below 5, or dir - 2
                    // otherwise. For example, colour 1 with dir 7 gives 8 + 5 = 13.
                    if (renderState.teamFrames[color] == -1)
                    {
                        renderState.teamFrames[color] = 8 * color + (hunter.dir < 5 ? hunter.dir - 1 : hunter.dir - 2);
                    }
                }
                renderState.showDetails = detailsButton.IsToggled();
                // Zoom thresholds thin out detail when zoomed out. At zoom 0.28, spawn, general
                // and hunter icons still show, but hunter counts, coin values, names and life
                // stats are hidden.
                renderState.showCoinValue = cell.CoinValue > 0f && detailsButton.IsToggled() && anyMark && GetCamera().GetZoom() > 0.3f;
                renderState.showSpawnAreaIcon = cell.IsSpawnArea && detailsButton.IsToggled() && GetCamera().GetZoom() >= 0.25f;
                renderState.showGeneralIcon = cell.HasGeneral && detailsButton.IsToggled() && GetCamera().GetZoom() >= 0.25f;
                renderState.showHunters = cell.Hunters.Count > 0 && detailsButton.IsToggled() && GetCamera().GetZoom() >= 0.25f;
                renderState.showHunterCounts = cell.Hunters.Count > 0 && detailsButton.IsToggled() && GetCamera().GetZoom() >= 0.3f;
                renderState.walkable = cell.IsWalkable;
                renderState.peaceful = cell.IsSpawnArea;
                renderState.hasMarks = anyMark;
                renderState.showHunterNames = anyMark && namesButton.IsToggled() && GetCamera().GetZoom() > 0.3f;
                renderState.setLifeStatVisible(cell.HasLife() && GetCamera().GetZoom() > 0.3f);
            }
        }
    }

    /// <summary>
    /// Places the award marker over the cell of the first hunter of the heart seeker award. With no
    /// award, the instance stays where it last was, off-screen at first.
    /// </summary>
    public void PositionHeartSeeker()
    {
        if (GetGameStatus().Awards.TheHeartSeeker != null)
        {
            heartSeekerInstance.Scale = 1f / MathHelper.Clamp(GetCamera().GetZoom(), GetCamera().GetMinZoom(), 1f);
            // The lift is 25 / scale, which is 25 * clamp(zoom). This matches the life markers, so
            // both hover over the cell at the same height.
            Vector2 offset = new Vector2(0f, 25f) / heartSeekerInstance.Scale;
            heartSeekerInstance.Position = grid.GetCell(GetGameStatus().Awards.TheHeartSeeker.Hunters[0].x, GetGameStatus().Awards.TheHeartSeeker.Hunters[0].y).GetPosition(true) - offset;
        }
    }

    /// <summary>
    /// Clears any previous highlight, then adds a translucent team-coloured ring at the selected
    /// tile, but only when the first selected cell holds a hunter with the same FullName.
    /// </summary>
    public void ShowHunterSelection(Hunter selectedHunter)
    {
        // Removing the whole group first guarantees at most one highlight, and passing null simply
        // clears it.
        animations.RemoveGroup(StringTable.Get(-1916508176));
        if (selectedHunter != null)
        {
            List<Cell> selectedCells = grid.GetSelected();
            if (selectedCells.Count > 0)
            {
                Cell cell = selectedCells[0];
                string targetName = selectedHunter.FullName;
                Hunter match = cell.Hunters.FirstOrDefault(hunter => hunter.FullName == targetName);
                if (match != null)
                {
                    AnimatedSpriteInstance instance = hunterHighlightSprite.CreateInstance();
                    instance.Position = selectedTileInstance.Position;
                    instance.StateName = StringTable.Get(-1916508259);
                    instance.Scale = 0.6f;
                    Color teamColor = TeamColourExtensions.ToXnaColor((PlayerColor)match.Player.color);
                    // Alpha 80 out of 255 keeps the team-coloured ring see-through over the tile.
                    instance.Tint = new Color(teamColor.R, teamColor.G, teamColor.B, 80);
                    instance.Group = StringTable.Get(-1916508176);
                    animations.AddInstance(0, instance);
                }
            }
        }
    }

    /// <summary>
    /// Rebuilds one life marker per cell whose HasLife is true, discarding the previous ones.
    /// </summary>
    public void RebuildLifeSprites()
    {
        AnimationManager manager = game.Animations;
        // The lift of RepositionLifeSprites, so the markers stay put at the next zoom.
        Vector2 offset = new Vector2(0f, 25f * MathHelper.Clamp(GetCamera().GetZoom(), GetCamera().GetMinZoom(), 1f));
        ClearInstances(manager, lifeSprites);
        for (int row = 0; row < grid.Height(); row++)
        {
            for (int column = 0; column < grid.Width(); column++)
            {
                Cell cell = grid.rows[row].Entries[column];
                if (cell.HasLife())
                {
                    AddLifeMarker(cell, offset);
                }
            }
        }
    }

    /// <summary>
    /// Rescales life markers to 1 / clamp(zoom) and lifts them by 25 * clamp(zoom). At zoom 0.5
    /// this gives scale 2 and a 12.5 pixel lift.
    /// </summary>
    private void RepositionLifeSprites()
    {
        float scale = 1f / MathHelper.Clamp(GetCamera().GetZoom(), GetCamera().GetMinZoom(), 1f);
        Vector2 offset = new Vector2(0f, 25f) / scale;
        for (int i = 0; i < lifeSprites.Count; i++)
        {
            AnimatedSpriteInstance instance = lifeSprites[i];
            instance.Scale = scale;
            instance.Position = ((Cell)instance.Tag).GetPosition(true) - offset;
        }
    }

    /// <summary>
    /// Creates a white life marker whose opacity falls as the cell's life drops. It goes in the
    /// life group on layer 1 and is tracked in lifeSprites for zoom repositioning.
    /// </summary>
    private void AddLifeMarker(Cell cell, Vector2 offset)
    {
        AnimatedSpriteInstance instance = markerSprite.CreateInstance();
        instance.Scale = 1f / MathHelper.Clamp(GetCamera().GetZoom(), GetCamera().GetMinZoom(), 1f);
        Color tint = Color.White;
        int alpha;
        // Above 50, life is fully opaque. At or below 50, each missing point costs 4 alpha, so
        // life 20 gives 255 - 30 * 4 = 135.
        if (cell.Bank.life > 50)
            alpha = 255;
        else
            alpha = 255 - (50 - cell.Bank.life) * 4;
        instance.Tint = new Color(tint.R, tint.G, tint.B, alpha);
        instance.StateName = StringTable.Get(-1916508271);
        instance.Position = cell.GetPosition(true) - offset;
        instance.Tag = cell;
        instance.Group = StringTable.Get(-1916508252);
        lifeSprites.Add(instance);
        animations.AddInstance(1, instance);
    }

    #endregion Hunter Sprites

    #region Toolbar

    /// <summary>
    /// Builds the toolbar and its team panel. The team panel holds the all-teams toggle, one toggle
    /// per team and the details, names and highlight toggles. It also adds three action buttons.
    /// The team buttons must exist before anything calls SetTeamVisible.
    /// </summary>
    private UiElement CreateToolbar()
    {
        toolbar = new UiElement();
        toolbar.SetTexture(game.GetTexture(StringTable.Get(-1916508240)));
        buttonSheet = new SpriteSheet(game.GetTexture(StringTable.Get(-1916508605)), 64, 64);
        teamPanel = new UiElement(StringTable.Get(-1916508567), buttonSheet, 3, (UiElementAction)null);
        teamPanel.SetTexture(game.GetTexture(StringTable.Get(-1916508554)));

        // The all-teams toggle swaps between frames 5 and 4 and pushes its state to every team
        // through SetTeamVisible(-1).
        UiElement allButton = new UiElement(StringTable.Get(-1916508652), buttonSheet, 5, new UiElementAction(button =>
        {
            button.SetLabel(button.IsToggled() ? StringTable.Get(-1916508652) : StringTable.Get(-1916509022));
            button.SetFrameIndex(button.IsToggled() ? 5 : 4);
            SetTeamVisible(-1, button.IsToggled());
        }));
        allButton.SetToggled(true);
        allButton.SetToggleable(true);
        allTeamsButton = allButton;
        teamPanel.AddChild(allTeamsButton);

        // Each call fills the buttonsTroopsSelector slot for that colour, with untoggled and
        // toggled frame numbers.
        AddTeamButton(PlayerColor.Yellow, 6, 7);
        AddTeamButton(PlayerColor.Red, 8, 9);
        AddTeamButton(PlayerColor.Green, 10, 11);
        AddTeamButton(PlayerColor.Blue, 12, 13);

        // The details, names and highlight toggles each relabel themselves and refresh tile
        // states, since RefreshTileStates reads their toggled flags.
        UiElement details = new UiElement(StringTable.Get(-1916508637), buttonSheet, 20, 21, new UiElementAction(button =>
        {
            detailsButton.SetLabel(detailsButton.IsToggled() ? StringTable.Get(-1916508637) : StringTable.Get(-1916509367));
            RefreshTileStates();
        }));
        details.SetToggled(true);
        details.SetToggleable(true);
        detailsButton = teamPanel.AddChild(details);

        UiElement names = new UiElement(StringTable.Get(-1916508466), buttonSheet, 16, 17, new UiElementAction(button =>
        {
            namesButton.SetLabel(namesButton.IsToggled() ? StringTable.Get(-1916508466) : StringTable.Get(-1916509356));
            RefreshTileStates();
        }));
        names.SetToggled(true);
        names.SetToggleable(true);
        namesButton = teamPanel.AddChild(names);

        UiElement highlight = new UiElement(StringTable.Get(-1916508449), buttonSheet, 14, 15, new UiElementAction(button =>
        {
            highlightButton.SetLabel(highlightButton.IsToggled() ? StringTable.Get(-1916508449) : StringTable.Get(-1916509339));
            RefreshTileStates();
        }));
        highlight.SetToggled(true);
        highlight.SetToggleable(true);
        highlightButton = teamPanel.AddChild(highlight);

        // Point.Zero tells MoveSelectedHunter to use the cell under the cursor.
        toolbar.AddChild(new UiElement(StringTable.Get(-1916508440), buttonSheet, 0, new UiElementAction(button =>
        {
            MoveSelectedHunter(button, Point.Zero, false);
        })));
        // Centres the camera on the selected hunter's tile and selects it, or does nothing without
        // a selection.
        toolbar.AddChild(new UiElement(StringTable.Get(-1916508421), buttonSheet, 1, new UiElementAction(button =>
        {
            if (GetGameStatus().MyTroopsManager.GetSelectedHunter() == null)
                return;
            Hunter followed = GetGameStatus().MyTroopsManager.GetSelectedHunter().Hunter;
            SelectTile(followed.x, followed.y, followed, true);
        })));
        // Asks the game to show its status message with no text argument.
        toolbar.AddChild(new UiElement(StringTable.Get(-1916508516), buttonSheet, 2, new UiElementAction(button =>
        {
            game.ShowStatusMessage(true, null);
        })));
        toolbar.AddChild(teamPanel);
        return toolbar;
    }

    /// <summary>
    /// Team -1 means every team. Both paths update the button states and teamVisible, relabel all
    /// four buttons and refresh tiles.
    /// </summary>
    public void SetTeamVisible(int team, bool visible)
    {
        // Each SetTeamFlag call refreshes tiles on its own, then the shared refresh below runs
        // once more.
        if (team == -1)
        {
            for (int i = 0; i < buttonsTroopsSelector.Length; i++)
            {
                buttonsTroopsSelector[i].SetToggled(visible);
                SetTeamFlag(i, visible);
            }
        }
        else
        {
            buttonsTroopsSelector[team].SetToggled(visible);
            SetTeamFlag(team, visible);
            // The all-teams button is only synced here once all four team buttons are on. Turning
            // one team off leaves the all-teams button as it was.
            if (buttonsTroopsSelector.All(button => button.IsToggled()))
            {
                allTeamsButton.SetToggled(visible);
            }
        }
        // Labels come from one of two format strings chosen by the toggled state, filled with the
        // colour name.
        for (int i = 0; i < buttonsTroopsSelector.Length; i++)
        {
            buttonsTroopsSelector[i].SetLabel(buttonsTroopsSelector[i].IsToggled()
                ? string.Format(StringTable.Get(-1916508486), ((PlayerColor)i).ToString())
                : string.Format(StringTable.Get(-1916508525), ((PlayerColor)i).ToString()));
        }
        RefreshTileStates();
    }

    private void AddTeamButton(PlayerColor team, int frame, int toggledFrame)
    {
        UiElement button = new UiElement(string.Format(StringTable.Get(-1916508486), team.ToString()), buttonSheet, frame, toggledFrame, new UiElementAction(element =>
        {
            SetTeamVisible((int)team, element.IsToggled());
        }));
        button.SetToggled(true);
        button.SetToggleable(true);
        buttonsTroopsSelector[(int)team] = teamPanel.AddChild(button);
    }

    /// <summary>
    /// Does nothing without a selected hunter or when the troop manager refuses the move. queue is
    /// passed straight through to TryMoveHunter.
    /// </summary>
    public void MoveSelectedHunter(UiElement source, Point target, bool queue)
    {
        if (GetGameStatus().MyTroopsManager.GetSelectedHunter() == null)
            return;

        Hunter hunter = GetGameStatus().MyTroopsManager.GetSelectedHunter().Hunter;
        if (GetGameStatus().MyTroopsManager.CanHunterMove(hunter))
        {
            Point destination = target;
            // Point.Zero stands for the cursor cell, so a target of cell (0, 0) is also resolved
            // from the cursor.
            if (destination == Point.Zero)
            {
                int gridX, gridY;
                // Converts the overlay cursor position through the camera to world space, then to
                // grid coordinates.
                grid.ToCell(camera.GetWorldPositionFromScreenPosition(game.CursorOverlay.position), out gridX, out gridY);
                destination = new Point(gridX, gridY);
            }
            GetGameStatus().MyTroopsManager.TryMoveHunter(hunter, destination, queue);
        }
    }

    #endregion Toolbar

    #region Accessors

    public ClientGameStatus GetGameStatus()
    {
        return gameStatus;
    }

    private void SetGameStatus(ClientGameStatus status)
    {
        gameStatus = status;
    }

    public Camera GetCamera()
    {
        return camera;
    }

    public Viewport GetViewport()
    {
        return mapViewport;
    }

    /// <summary>
    /// The camera origin is kept at the centre of the viewport. The minimap window, if it exists, is
    /// made to cover the whole map area.
    /// </summary>
    public void SetViewport(Viewport viewport)
    {
        mapViewport = viewport;
        camera.SetViewport(mapViewport);
        camera.SetOrigin(new Vector2(mapViewport.Width / 2, mapViewport.Height / 2));
        if (MinimapWindow != null)
        {
            MinimapWindow.SetSize(mapViewport.Width, mapViewport.Height);
            MinimapWindow.SetPosition(mapViewport.X, mapViewport.Y);
        }
    }

    /// <summary>
    /// Rebuilds both viewports from the window size. The map keeps its current left edge, starts at
    /// y 31 and leaves 62 pixels of height for the bars. A 1280 by 720 window with left edge 200
    /// gives a map of (200, 31, 1080, 658).
    /// </summary>
    public void RefreshViewports()
    {
        fullViewport = new Viewport(0, 0, game.Window.ClientBounds.Width, game.Window.ClientBounds.Height);
        mapViewport = new Viewport(mapViewport.Bounds.Left, 31, game.Window.ClientBounds.Width - mapViewport.Bounds.Left, game.Window.ClientBounds.Height - 62);
    }

    #endregion Accessors

    #region Initialization

    /// <summary>
    /// Order matters: CreateCamera must run before the minimap window and before
    /// Animations.SetCamera, and grid must already be set for the path finders.
    /// </summary>
    public override void Initialize()
    {
        // Loads the sheets, textures, fonts and animated sprites that the draw and marker code
        // use. Frame sizes are fixed here: 48 pixels for hunters, 14 for icons.
        hunterSheet = new SpriteSheet(game.GetTexture(StringTable.Get(-1916508863)), 48, 48);
        iconSheet = new SpriteSheet(game.GetTexture(StringTable.Get(-1916508817)), 14, 14);
        killedTexture = game.GetTexture(StringTable.Get(-1916508812));
        lifeTexture = game.GetTexture(StringTable.Get(-1916508922));
        crownTexture = game.GetTexture(StringTable.Get(-1916508887));
        heartTexture = game.GetTexture(StringTable.Get(-1916508876));
        tileFont = game.GetFont(StringTable.Get(-1916508729));
        fontBig = game.GetFont(StringTable.Get(-1916503137));

        effectSprite = game.Content.Load<AnimatedSprite>(StringTable.Get(-1916508300));
        effectSprite.SetTexture(game.GetTexture(StringTable.Get(-1916508396)));

        hunterHighlightSprite = game.Content.Load<AnimatedSprite>(StringTable.Get(-1916508717));
        hunterHighlightSprite.SetTexture(game.GetTexture(StringTable.Get(-1916508792)));

        auxiliarySprite = game.Content.Load<AnimatedSprite>(StringTable.Get(-1916508338));
        auxiliarySprite.SetTexture(game.GetTexture(StringTable.Get(-1916508307)));

        tileSelectionSprite = game.Content.Load<AnimatedSprite>(StringTable.Get(-1916508756));
        tileSelectionSprite.SetTexture(game.GetTexture(StringTable.Get(-1916509108)));

        markerSprite = game.Content.Load<AnimatedSprite>(StringTable.Get(-1916509104));
        markerSprite.SetTexture(game.GetTexture(StringTable.Get(-1916509067)));

        heartSeekerSprite = game.Content.Load<AnimatedSprite>(StringTable.Get(-1916509154));
        heartSeekerSprite.SetTexture(game.GetTexture(StringTable.Get(-1916509149)));

        // Selection and hover frames share the tile selection sprite, told apart by tint: grey for
        // selected, blue for hover.
        selectedTileInstance = tileSelectionSprite.CreateInstance();
        selectedTileInstance.Tint = new Color(200, 200, 200, 180);
        selectedTileInstance.Position = new Vector2(-100, -100);
        game.Animations.AddInstance(1, selectedTileInstance);

        hoverTileInstance = tileSelectionSprite.CreateInstance();
        hoverTileInstance.Tint = new Color(10, 10, 180, 180);
        hoverTileInstance.Position = new Vector2(-100, -100);
        game.Animations.AddInstance(1, hoverTileInstance);

        // The origin and destination markers are created before CreateCamera, because the zoom
        // handler registered there repositions them together with the selection instances.
        originOffsetPosition = new Vector2(0, 25f);
        originInstance = markerSprite.CreateInstance();
        originInstance.Tint = Color.White;
        originInstance.StateName = StringTable.Get(-1916508988);
        originInstance.Position = new Vector2(-100, -100);
        game.Animations.AddInstance(2, originInstance);

        destinationInstance = markerSprite.CreateInstance();
        destinationInstance.Tint = Color.White;
        destinationInstance.StateName = StringTable.Get(-1916508967);
        destinationInstance.Position = new Vector2(-100, -100);
        game.Animations.AddInstance(2, destinationInstance);

        // Starts at scale 1.5 until PositionHeartSeeker sets a zoom-based scale.
        heartSeekerInstance = heartSeekerSprite.CreateInstance();
        heartSeekerInstance.Tint = Color.White;
        heartSeekerInstance.Scale = 1.5f;
        heartSeekerInstance.StateName = StringTable.Get(-1916508948);
        heartSeekerInstance.Position = new Vector2(-100, -100);
        game.Animations.AddInstance(1, heartSeekerInstance);

        // CreateCursorLabel reads mapViewport, so it must follow CreateCamera. The path finders
        // are built over the same grid the screen draws.
        CreateCamera();
        CreateMinimapWindow();
        CreateCursorLabel();
        game.Animations.SetCamera(camera);
        PathFinder = new PathFinder(grid);
        PathBuilder = new LinePathBuilder(grid);
        base.Initialize();
    }

    /// <summary>
    /// Builds the toolbar and hooks the GUI input events that drive map clicks, double clicks,
    /// dragging and wheel zoom.
    /// </summary>
    public override void LoadContent()
    {
        toolbar = CreateToolbar();
        // Right-button presses that the map may take are marked handled at press time.
        MainGame.GuiManager.Input.MouseDown += (sender, e) =>
        {
            if (CanHandleMouse(e) && e.Button == MouseButton.Right)
            {
                e.Handled = true;
            }
        };
        MainGame.GuiManager.Input.MouseUp += (sender, e) =>
        {
            // A second release of the same button within the GUI double-click time counts as a
            // double click and resets the timer. A different button inside that window is a new
            // click.
            long now = (long)TimeSpan.FromTicks(DateTime.Now.Ticks).TotalMilliseconds;
            if (lastClickTime == 0 || now - lastClickTime > MainGame.GuiManager.DoubleClickTime || e.Button != clickButton)
            {
                lastClickTime = (long)new TimeSpan(DateTime.Now.Ticks).TotalMilliseconds;
                clickButton = e.Button;
                HandleClickMap(e);
            }
            else if (now - lastClickTime <= MainGame.GuiManager.DoubleClickTime && e.Button == clickButton && e.Button != MouseButton.None)
            {
                lastClickTime = 0;
                HandleDoubleClickMap(e);
            }
            else
            {
                // This branch is reached only when the released button is None, and it forgets the
                // pending button.
                clickButton = MouseButton.None;
            }
            // Cleared after HandleClickMap runs, so the release that ends a drag still sees
            // mouseDragging and does not also issue a move order.
            mouseDragging = false;
        };
        MainGame.GuiManager.Input.MouseMove += HandleMapInputs;
        MainGame.GuiManager.Input.MouseScroll += HandleZoomInput;
        base.LoadContent();
    }

    /// <summary>
    /// Creates the camera over the map viewport. It sets zoom bounds 0.1 to 2.1, a 0.4 relative
    /// step and limits equal to the grid's pixel size, hooks both zoom events and starts centred on
    /// the map at zoom 1.
    /// </summary>
    private void CreateCamera()
    {
        // RefreshViewports immediately replaces everything but the left edge, which stays at 200.
        mapViewport = new Viewport(200, 30, game.Window.ClientBounds.Width - 200, game.Window.ClientBounds.Height - 60);
        RefreshViewports();
        camera = new Camera(mapViewport);
        camera.SetMaxZoom(2.1f);
        camera.SetMinZoom(0.1f);
        camera.SetZoomIncrement(0.4f);
        camera.SetOrigin(new Vector2(mapViewport.Width / 2, mapViewport.Height / 2));
        camera.SetLimits(new Rectangle(0, 0, grid.PixelWidth(), grid.PixelHeight()));
        // During a zoom, shifts the camera so the anchored world point stays under the anchor
        // screen point. If that point now maps 20 world pixels further right, the camera moves 20
        // left. Tile states are then refreshed for the new thresholds.
        camera.SubscribeZoomChanging(new System.EventHandler((sender, e) =>
        {
            Vector2 displacementInScreenPosition = camera.GetWorldPositionFromScreenPosition(originPosition);
            float xDifference = displacementInScreenPosition.X - mouseStartDragPosition.X;
            float yDifference = displacementInScreenPosition.Y - mouseStartDragPosition.Y;
            camera.SetPosition(new Vector2((int)(camera.GetPosition().X - xDifference), (int)(camera.GetPosition().Y - yDifference)));
            RefreshTileStates();
        }));
        camera.SubscribeZoomChanged(new System.EventHandler(HandleCameraZoom));
        // Integer halves of the grid's pixel size centre the view on the map.
        camera.SetPosition(new Vector2(grid.PixelWidth() / 2, grid.PixelHeight() / 2));
        camera.SetZoom(1f);
    }

    /// <summary>
    /// Creates the side window from the grid and fixes its look: no caption, close button, moving
    /// or resizing. It starts hidden and collapsed, and it joins the windows list so ToggleWindows
    /// controls it.
    /// </summary>
    private void CreateMinimapWindow()
    {
        MinimapWindow = new CrownSideWindow(game, grid);
        MinimapWindow.Init();
        MinimapWindow.Text = StringTable.Get(-1916509027);
        MinimapWindow.CloseButtonVisible = false;
        MinimapWindow.DoubleClicks = false;
        MinimapWindow.CaptionVisible = false;
        MinimapWindow.Alpha = 225;
        MinimapWindow.Resizable = false;
        MinimapWindow.Movable = false;
        // Collapsed, it is a 100 pixel wide strip at x 100, with the skin layer's height.
        MinimapWindow.SetCollapsedBounds(new Rectangle(100, 0, 100, MinimapWindow.Skin.Layers[StringTable.Get(-1916509012)].Height));
        MinimapWindow.Visible = false;
        MinimapWindow.Collapse();
        windows.Add(MinimapWindow);
        MainGame.GuiManager.Add(MinimapWindow);
    }

    /// <summary>
    /// Places a passive 200 by 20 label just below the left end of the map viewport.
    /// </summary>
    private void CreateCursorLabel()
    {
        CursorLabel = new Label(MainGame.GuiManager);
        CursorLabel.Init();
        CursorLabel.Passive = true;
        CursorLabel.SetPosition(mapViewport.X, mapViewport.Y + mapViewport.Height);
        CursorLabel.SetSize(200, 20);
        MainGame.GuiManager.Add(CursorLabel);
    }

    #endregion Initialization

    #region Mouse Check/Handling

    //Player can zoom with the scroll wheel, as long as the mouse is within the map viewport bounds.
    private void HandleZoomInput(object sender, MouseEventArgs e)
    {
        // Wheel zoom is blocked while the pointer is over any visible GUI control or over the
        // message panel page.
        Func<bool> checkControlsAreNotVisible = delegate
        {
            foreach (Control c in MainGame.GuiManager.Controls)
            {
                if (c.Visible && c.AbsoluteRect.Contains(e.Position))
                    return false;
            }
            return !game.MessagePanel.IsPointerOverPage();
        };

        if (checkControlsAreNotVisible() && !game.CursorOverlay.IsMenuOpen())
        {
            Viewport viewport = GetCamera().GetViewport();
            if (viewport.Bounds.Contains(e.Position))
            {
                // Each notch scales zoom by 1 plus or minus the increment: from 1.0, up gives 1.4
                // and down gives 0.6. Any direction other than Up counts as down. The anchor is
                // the pointer relative to the viewport.
                ZoomAt(camera.GetZoom() + camera.GetZoom() * camera.GetZoomIncrement() * (e.ScrollDirection == MouseScrollDirection.Up ? 1 : -1), new Vector2(e.Position.X - GetCamera().GetViewport().X, e.Position.Y - GetCamera().GetViewport().Y));
                e.Handled = true;
            }
        }
    }

    /// <summary>
    /// Zooms so that the world point under screenPosition stays put. The anchor is recorded here,
    /// then SetZoom fires the zoom handlers that re-centre on it.
    /// </summary>
    public void ZoomAt(float newZoom, Vector2 screenPosition)
    {
        // (-1, -1) means no anchor was given, and the zoom centres on the viewport.
        if (screenPosition == new Vector2(-1, -1))
        {
            Viewport currentViewPort;
            Rectangle bounds;
            currentViewPort = GetCamera().GetViewport();
            bounds = currentViewPort.Bounds;

            // Anchors are relative to the viewport, as the wheel's are.
            screenPosition = new Vector2(bounds.Center.X - bounds.X, bounds.Center.Y - bounds.Y);
        }

        originPosition = new Vector2(screenPosition.X, screenPosition.Y);
        mouseStartDragPosition = camera.GetWorldPositionFromScreenPosition(originPosition);
        camera.SetZoom(newZoom);
    }

    /// <summary>
    /// Right-button moves past the threshold start a drag if the map may take the mouse. Without a
    /// drag, the pointer is converted to a grid cell.
    /// </summary>
    private void HandleMapInputs(object sender, MouseEventArgs args)
    {
        if (args.Button == MouseButton.Right)
        {
            int xDifference = Math.Abs(args.Difference.X);
            int yDifference = Math.Abs(args.Difference.Y);

            if (xDifference > minScrollMove || yDifference > minScrollMove)
            {
                if (CanHandleMouse(args) && !game.CursorOverlay.IsMenuOpen())
                    mouseDragging = true;
            }
        }

        if (mouseDragging)
        {
            // Pan is divided by zoom so the map follows the pointer. At zoom 2, a 10 pixel move
            // shifts the camera 5 world pixels the other way.
            camera.SetPosition(camera.GetPosition() - new Vector2(args.Difference.X, args.Difference.Y) / camera.GetZoom());
            args.Handled = true;
            return;
        }

        int gridX, gridY;
        Vector2 mousePositionScreen = new Vector2(args.Position.X - GetCamera().GetViewport().X, args.Position.Y - GetCamera().GetViewport().Y);
        grid.ToCell(camera.GetWorldPositionFromScreenPosition(mousePositionScreen), out gridX, out gridY);
    }

    /// <summary>
    /// Single-click handling for the map. Left click on a walkable cell selects it. Right click
    /// with Shift or Control orders the selected hunter there, queued only with Control.
    /// </summary>
    private void HandleClickMap(MouseEventArgs args)
    {
        if (CanHandleMouse(args))
        {
            Viewport viewport = GetCamera().GetViewport();
            if (!viewport.Bounds.Contains(args.Position))
                return;

            // Positions are made relative to the viewport, because the camera works in viewport
            // space.
            Vector2 displacementInScreenPosition = new Vector2(
                args.Position.X - GetCamera().GetViewport().X,
                args.Position.Y - GetCamera().GetViewport().Y);

            int gridX, gridY;
            grid.ToCell(camera.GetWorldPositionFromScreenPosition(displacementInScreenPosition), out gridX, out gridY);
            Cell selected = grid.GetCell((short)gridX, (short)gridY);
            if (args.Button == MouseButton.Left)
            {
                if (selected.IsWalkable)
                {
                    SelectTile(selected.GetX(), selected.GetY(), null, false);
                    args.Handled = true;
                    return;
                }
            }
            else if (args.Button == MouseButton.Right && !mouseDragging)
            {
                // Keys are read at release time, and Shift is checked first, so Shift plus Control
                // gives an unqueued move.
                KeyboardState keyState = Keyboard.GetState();
                if (keyState.IsKeyDown(Keys.LeftShift) || keyState.IsKeyDown(Keys.RightShift))
                {
                    MoveSelectedHunter(null, new Point(gridX, gridY), false);
                    return;
                }
                if (keyState.IsKeyDown(Keys.LeftControl) || keyState.IsKeyDown(Keys.RightControl))
                {
                    MoveSelectedHunter(null, new Point(gridX, gridY), true);
                }
            }
        }
    }

    private void HandleDoubleClickMap(MouseEventArgs args)
    {
    }

    /// <summary>
    /// The map takes the mouse only when no visible control has focus and the pointer is off the
    /// message page. With a cursor menu open, only the right button is accepted.
    /// </summary>
    private bool CanHandleMouse(MouseEventArgs args)
    {
        if (MainGame.GuiManager.FocusedControl == null || !MainGame.GuiManager.FocusedControl.Visible)
        {
            if (!game.MessagePanel.IsPointerOverPage())
            {
                return !game.CursorOverlay.IsMenuOpen() || args.Button == MouseButton.Right;
            }
        }
        return false;
    }

    #endregion Mouse Check/Handling

    #region Selection

    /// <summary>
    /// The grid selection must be updated before PushCellTooltip and ShowHunterSelection, which read
    /// the selected cells.
    /// </summary>
    public void SelectTile(short x, short y, Hunter selectedHunter, bool moveCameraToTarget)
    {
        grid.Select(x, y, false);

        // The origin marker hangs above the selected tile by the current zoom-based lift.
        selectedTileInstance.Position = grid.GetCell(x, y).GetPosition(true);
        originInstance.Position = selectedTileInstance.Position - originOffsetPosition;

        BrowserForm.PushCellTooltip(grid.GetCell(x, y), selectedHunter);
        ShowHunterSelection(selectedHunter);

        // The camera jumps to the cell's centre position only when asked, as the follow button
        // does.
        if (moveCameraToTarget)
            GetCamera().SetPosition(grid.CellToPosition(x, y, true));
    }

    /// <summary>
    /// Moves the hover frame to the cell and hangs the destination marker above it.
    /// </summary>
    public void ShowHoverMarker(short x, short y)
    {
        hoverTileInstance.Position = grid.GetCell(x, y).GetPosition(true);
        destinationInstance.Position = hoverTileInstance.Position - originOffsetPosition;
    }

    /// <summary>
    /// Parks both hover instances off-screen at (-100, -100) instead of removing them.
    /// </summary>
    public void HideHoverMarker()
    {
        destinationInstance.Position = hoverTileInstance.Position = new Vector2(-100, -100);
    }

    /// <summary>
    /// Flips the shared flag and applies it to every window, keeping each inside the render target
    /// after the change.
    /// </summary>
    internal void ToggleWindows()
    {
        visible = !visible;
        foreach (GUIWindow window in windows)
        {
            window.Visible = visible;
            window.KeepInsideRenderTarget();
        }
    }

    /// <summary>
    /// Same effect as clicking the names button, without its label update.
    /// </summary>
    internal void ToggleNameLabels()
    {
        namesButton.SetToggled(!namesButton.IsToggled());
        RefreshTileStates();
    }

    /// <summary>
    /// Index 0 to 3, the same as PlayerColor. Each call refreshes every tile.
    /// </summary>
    public void SetTeamFlag(int team, bool visible)
    {
        teamVisible[team] = visible;
        RefreshTileStates();
    }

    #endregion Selection

    #region Update/Draw

    public override void UnloadContent()
    {
        base.UnloadContent();
    }

    /// <summary>
    /// The camera updates before the base scene, so scene code sees this frame's camera.
    /// </summary>
    public override void Update(GameTime gameTime)
    {
        camera.Update(gameTime);
        base.Update(gameTime);
    }

    /// <summary>
    /// Draws the map in two passes over the cells in view, inside the camera transform. The first
    /// pass draws terrain, coin and life textures, team marks, icons, walls and doors. The second
    /// pass draws text and overlays on top, so neighbouring tiles never cover labels. The crown
    /// comes last.
    /// </summary>
    public override void Draw(GameTime gameTime)
    {
        // Nothing is drawn while the game status is being refreshed.
        if (GetGameStatus().UpdatingGameStatus)
            return;

        // The map draws into its own viewport, and fullViewport is restored before the GUI draws.
        game.GraphicsDevice.Viewport = mapViewport;
        game.GraphicsDevice.ScissorRectangle = mapViewport.Bounds;

        SpriteBatch spriteBatch = MainGame.MainSpriteBatch;

        // Deferred sorting draws in call order, which is what makes the two passes layer
        // correctly.
        spriteBatch.Begin(SpriteSortMode.Deferred, BlendState.AlphaBlend, null, null, null, null,
            camera.GetTransform());
        // One corner per team, indexed like PlayerColor: top-left, top-right, bottom-right,
        // bottom-left, each inset by the icon size.
        Vector2[] arrowPositions = new Vector2[]
        {
            new Vector2(0, 0),
            new Vector2(grid.CellWidth() - iconSheet.GetFrameWidth(), 0),
            new Vector2(grid.CellWidth() - iconSheet.GetFrameWidth(), grid.CellHeight() - iconSheet.GetFrameHeight()),
            new Vector2(0, grid.CellHeight() - iconSheet.GetFrameHeight())
        };
        // downPosition sits on the left edge and rightPosition on the right edge, both vertically
        // centred. They are used by the general and spawn area icons.
        Vector2 downPosition = new Vector2(0, grid.CellHeight() / 2 - iconSheet.GetFrameHeight() / 2);
        Vector2 rightPosition = new Vector2(grid.CellWidth() - iconSheet.GetFrameWidth(), grid.CellHeight() / 2 - iconSheet.GetFrameHeight() / 2);

        // Only cells the camera can see are drawn.
        List<Cell> squares = grid.GetCellsInView(GetCamera());
        for (int i = 0; i < squares.Count; i++)
        {
            Cell sq = squares[i];
            TileRenderState renderState = sq.RenderState;
            Vector2 absolutePosition = sq.GetPosition(false);

            // Draw terrain.
            spriteBatch.Draw(grid.GetTileSheet().Texture, absolutePosition, grid.GetTileSheet().GetFrameRectangle(sq.VisibilityValues[0]), Color.White);

            // With highlight on, spawn coin cells show the full skull texture and the value.
            // Otherwise a faint grey version is drawn.
            if (renderState.showDeaths)
            {
                spriteBatch.Draw(killedTexture, absolutePosition, Color.White);
                SpriteBatchTextExtensions.DrawCenteredString(spriteBatch, fontBig, sq.SpawnCoinValue.ToString(StringTable.Get(-1916508935)), new Rectangle((int)absolutePosition.X, (int)absolutePosition.Y, grid.CellWidth(), grid.CellHeight()), TextAlignment.Center, Color.Black);
            }
            else if (sq.HasSpawnCoin)
                spriteBatch.Draw(killedTexture, absolutePosition, new Color(80, 80, 80, 80));
            if (sq.HasHeart)
            {
                spriteBatch.Draw(heartTexture, absolutePosition, Color.White);
            }
            if (sq.HasLife())
            {
                spriteBatch.Draw(lifeTexture, absolutePosition, Color.White);
            }

            // Team marks and details need hasMarks, which RefreshTileStates sets when any team
            // mark is on.
            if (renderState.hasMarks)
            {
                // Each marked team's sprite is drawn one step further down-right. The first goes
                // at (-1, -2), then (0, 0), (1, 2) and (2, 4).
                int markOffset = -1;
                for (int k = 0; k < 4; k++)
                {
                    if (renderState.teamMarks[k])
                    {
                        spriteBatch.Draw(hunterSheet.Texture, absolutePosition + new Vector2(markOffset, markOffset * 2), hunterSheet.GetFrameRectangle(renderState.teamFrames[k]), Color.White);
                        markOffset++;
                    }
                }
                if (renderState.showDetails)
                {
                    for (int k = 0; k < 4; k++)
                    {
                        if (sq.HunterCounts[k] > 0)
                        {
                            Vector2 arrowPosition = absolutePosition + arrowPositions[k];
                            spriteBatch.Draw(iconSheet.Texture, arrowPosition, iconSheet.GetFrameRectangle(k), Color.White);
                            if (renderState.showHunterCounts)
                            {
                                // Counts on the first two teams' icons use black text, and on the
                                // other two white.
                                SpriteBatchTextExtensions.DrawCenteredString(spriteBatch, tileFont, sq.HunterCounts[k].ToString(), new Rectangle((int)arrowPosition.X, (int)arrowPosition.Y, iconSheet.GetFrameWidth(), iconSheet.GetFrameHeight()), TextAlignment.Center, k < 2 ? Color.Black : Color.White);
                            }
                        }
                    }
                    if (renderState.showGeneralIcon)
                    {
                        spriteBatch.Draw(iconSheet.Texture, absolutePosition + downPosition, iconSheet.GetFrameRectangle(4), Color.White);
                    }
                    if (renderState.showSpawnAreaIcon)
                    {
                        spriteBatch.Draw(iconSheet.Texture, absolutePosition + rightPosition, iconSheet.GetFrameRectangle(5), Color.White);
                    }
                }
            }

            // Walls and doors are drawn after the marks so they overlap them, dimmed in spawn
            // areas.
            if (sq.VisibilityValues[1] != 0) //Draw walls
                spriteBatch.Draw(grid.GetTileSheet().Texture, absolutePosition, grid.GetTileSheet().GetFrameRectangle(sq.VisibilityValues[1]), sq.IsSpawnArea ? new Color(60, 60, 60, 60) : Color.White);
            if (sq.VisibilityValues[2] != 0) //Draw door
                spriteBatch.Draw(grid.GetTileSheet().Texture, absolutePosition, grid.GetTileSheet().GetFrameRectangle(sq.VisibilityValues[2]), sq.IsSpawnArea ? new Color(60, 60, 60, 60) : Color.White);
        }

        // The second pass recomputes each cell's position and draws the text and overlays above
        // every tile from the first pass.
        for (int i = 0; i < squares.Count; i++)
        {
            Cell sq = squares[i];
            TileRenderState renderState = sq.RenderState;
            Vector2 absolutePosition = sq.GetPosition(false);
            // Vertical offset for stacked names, cycling 0, 3, 6 so names in one cell do not
            // exactly overlap.
            int nameOffset = 0;

            // Coin value grows in size and brightens towards yellow by tier. For example, 3.5
            // falls in the under-4 tier: scale 0.9, colour (255, 200, 0).
            if (renderState.showCoinValue)
            {
                float xpScale;
                Color xpColor;
                if (sq.CoinValue <= 1f)
                {
                    xpScale = 0.7f;
                    xpColor = new Color(255, 150, 0, 255);
                }
                else if (sq.CoinValue < 2f)
                {
                    xpScale = 0.85f;
                    xpColor = new Color(255, 170, 0, 255);
                }
                else if (sq.CoinValue < 4f)
                {
                    xpScale = 0.9f;
                    xpColor = new Color(255, 200, 0, 255);
                }
                else if (sq.CoinValue < 10f)
                {
                    xpScale = 1f;
                    xpColor = new Color(255, 215, 0, 255);
                }
                else if (sq.CoinValue < 15f)
                {
                    xpScale = 1.1f;
                    xpColor = new Color(255, 230, 0, 255);
                }
                else if (sq.CoinValue < 25f)
                {
                    xpScale = 1.3f;
                    xpColor = new Color(255, 255, 0, 255);
                }
                else
                {
                    xpScale = 1.5f;
                    xpColor = new Color(255, 255, 0, 255);
                }
                SpriteBatchTextExtensions.DrawCenteredString(spriteBatch, fontBig, sq.CoinValue.ToString(StringTable.Get(-1916508935)), new Rectangle((int)absolutePosition.X, (int)absolutePosition.Y - (tileFont.LineSpacing >> 1), grid.CellWidth(), tileFont.LineSpacing), TextAlignment.Center, xpColor, xpScale);
            }
            // Life is printed at the cell's bottom edge with a size and colour tier. For example,
            // life 7 is drawn at 1.4 in LightSeaGreen.
            if (renderState.isLifeStatVisible())
            {
                float lifeScale;
                Color lifeColor;
                if (sq.Bank.life < 5)
                {
                    lifeScale = 1.6f;
                    lifeColor = Color.LightCoral;
                }
                else if (sq.Bank.life < 10)
                {
                    lifeScale = 1.4f;
                    lifeColor = Color.LightSeaGreen;
                }
                else if (sq.Bank.life < 25)
                {
                    lifeScale = 1.2f;
                    lifeColor = Color.LightGray;
                }
                else if (sq.Bank.life < 50)
                {
                    lifeScale = 1f;
                    lifeColor = Color.Gold;
                }
                else
                {
                    lifeScale = 1f;
                    lifeColor = Color.White;
                }
                SpriteBatchTextExtensions.DrawCenteredString(spriteBatch, fontBig, sq.Bank.life.ToString(), new Rectangle((int)absolutePosition.X, (int)absolutePosition.Y + grid.CellHeight() - (tileFont.LineSpacing >> 1), grid.CellWidth(), tileFont.LineSpacing), TextAlignment.TopCenter, lifeColor, lifeScale);
            }
            if (renderState.showHunterNames)
            {
                for (int k = 0; k < sq.Hunters.Count; k++)
                {
                    Hunter h = sq.Hunters[k];
                    int color = h.Player.color;
                    // && binds before ||. A name shows when its team is visible, or when its team
                    // is marked and the hunter is own or targeted.
                    if (teamVisible[color] || sq.RenderState.teamMarks[color] && (h.Player.IsOwnPlayer || h.IsTarget))
                    {
                        SpriteBatchTextExtensions.DrawCenteredString(spriteBatch, fontBig, h.ToString(),
                            new Rectangle((int)absolutePosition.X, (int)absolutePosition.Y + (tileFont.LineSpacing >> 1) + nameOffset, grid.CellWidth(), grid.CellHeight()), TextAlignment.TopLeft, h.Player.IsOwnPlayer ? Color.LightBlue : Color.White);

                        // Cycles 0, 3, 6, 0, so a fourth name reuses the first offset.
                        nameOffset += 3;
                        nameOffset %= 9;
                    }
                }
            }

            // Draw in the resulting animation(s).
            if (sq.RenderState.showHunterNames && sq.GetOverlays().Count > 0)
            {
                // Overlays draw only on cells whose names are shown, and receive the zoom for
                // scaling.
                for (int k = 0; k < sq.GetOverlays().Count; k++)
                {
                    sq.GetOverlays()[k].DrawImages(gameTime, spriteBatch, GetCamera().GetZoom());
                }
            }
        }

        // The crown is drawn only when crown info exists.
        if (GetGameStatus().CrownInfo != null)
        {
            int imageWidth = crownTexture.Width / 2, imageHeight = crownTexture.Height / 2;
            // Crown coordinates are in units of the full texture size, and the crown is drawn at
            // half size, centred in its cell.
            int imageX = GetGameStatus().CrownInfo.X * crownTexture.Width + imageWidth / 2, imageY = GetGameStatus().CrownInfo.Y * crownTexture.Height + imageHeight / 2;
            // With a 64 pixel texture and X = 3, the crown starts at 192 + 16 = 208 and is 32
            // wide. It spans 208 to 240, centred in 192 to 256.
            spriteBatch.Draw(crownTexture, new Rectangle(imageX, imageY, imageWidth, imageHeight), Color.White);
        }

        spriteBatch.End();

        // After the batch ends, the named GUI control, if present, is refreshed every frame.
        var control = MainGame.GuiManager.GetControl(StringTable.Get(-1916509044));
        if (control != null)
            control.Refresh();

        // Restores the full window viewport so the base scene and GUI draw over the whole client
        // area.
        game.GraphicsDevice.Viewport = fullViewport;
        base.Draw(gameTime);
    }

    #endregion Update/Draw
}

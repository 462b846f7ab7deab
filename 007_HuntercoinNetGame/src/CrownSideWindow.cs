/*
 * Builds a window that pairs a narrow column of push buttons with a mini map of the hunt grid. The
 * constructor only names and sizes the window. The controls, including the mini map, are created
 * later in CreateContent, so GetMiniMap returns null and RefreshPanel cannot work until that has
 * run. The first button moves the view to the hunter named by the game status's crown info and
 * stores a follow flag that other code reads through GetFollowCrown. The other two buttons switch
 * the mini map's marker and timer display.
 */
using TomShane.Neoforce.Controls;
using Microsoft.Xna.Framework;
using HuntercoinNetGame.Entity;
using HuntercoinNetGame.Windows;
using HuntercoinMithrilEdition;
using Properties = HuntercoinMithrilEdition.Properties;

public sealed class CrownSideWindow : GUIWindow
{
    /// <summary>
    /// Kept only so InitControls can hand it to the MiniMap it creates.
    /// </summary>
    private HuntGrid huntGrid;

    private SideBar settingsBar;
    private MiniMap miniMap;
    /// <summary>
    /// Set from the follow button's Pushed state on each click and reset to false in CreateContent.
    /// </summary>
    private bool followCrown;

    public CrownSideWindow(MainGame game, HuntGrid huntGrid) : base(game)
    {
        this.huntGrid = huntGrid;

        Name = GUINamesMe.botManagerWindow;
        Text = Properties.Resources.guiBotManagerWindowTitle;

        Center();

        // While collapsed, the window is 150 pixels wide and as tall as the named skin layer.
        SetCollapsedBounds(new Rectangle(0, 0, 150, Skin.Layers[StringTable.xd(-1916509012)].Height));

        // Half the screen in each direction, for example 1280x720 gives a 640x360 window.
        Width = Manager.ScreenWidth / 2;
        Height = Manager.ScreenHeight / 2;
    }

    public MiniMap GetMiniMap() => miniMap;
    public bool GetFollowCrown() => followCrown;
    public void SetFollowCrown(bool follow) => followCrown = follow;

    #region Initialization
    protected override void CreateContent()
    {
        // Clears the flag so it starts out matching the follow button, which is created unpushed.
        SetFollowCrown(false);

        InitControls();
    }

    private void InitControls()
    {
        {
            // A 56-pixel column kept behind the other controls and anchored top, left and bottom,
            // so it stretches with the window's height but never its width.
            settingsBar = new SideBar(Manager);
            settingsBar.Init();

            settingsBar.StayOnBack = true;
            settingsBar.Passive = true;

            settingsBar.Width = 56;
            settingsBar.Height = Height;
            settingsBar.Anchor = Anchors.Top | Anchors.Left | Anchors.Bottom;

            Add(settingsBar);
        }

        var groupPanel = new GroupPanel(Manager);
        {
            groupPanel.Init();

            groupPanel.Text = "";
            groupPanel.Passive = true;
            groupPanel.Parent = settingsBar;
            // Subtracts the panel's own left offset so it fills the bar's width.
            groupPanel.Width = settingsBar.Width - groupPanel.Left;
            groupPanel.Height = settingsBar.Height;
            groupPanel.CanFocus = false;
            groupPanel.Anchor = Anchors.Top | Anchors.Left | Anchors.Bottom | Anchors.Right;
        }

        // Shared by all three buttons: 50x50 squares inset by 2, which fit inside the 56-pixel
        // bar.
        var left = 2;
        var width = 50;
        var height = 50;

        Button followCrownButton;
        {
            followCrownButton = new Button(Manager);
            followCrownButton.Init();

            followCrownButton.CanFocus = false;
            followCrownButton.Width = width;
            followCrownButton.Height = height;
            followCrownButton.Parent = groupPanel;
            followCrownButton.Left = left;
            followCrownButton.Text = Properties.Resources.guiTextEmpty;
            followCrownButton.Glyph = new Glyph(host.GetTexture(ResourceNamesME.guiButtonMSIcon1));
            followCrownButton.Glyph.SizeMode = SizeMode.Stretched;
            followCrownButton.Mode = ButtonMode.PushButton;
            followCrownButton.ToolTip = new ToolTip(Manager) { Text = Properties.Resources.tooltipBotManagerWindowShowPath };

            followCrownButton.Click += delegate
            {
                if (followCrownButton.Pushed)
                {
                    Crown crown = host.GameStatus.CrownInfo;
                    // A missing crown short-circuits to a null hunter, so nothing is selected or
                    // logged, but the flag is still stored.
                    Hunter hunter = crown != null ? host.GameStatus.FindHunter(crown.FullName) : null;

                    if (hunter != null)
                    {
                        host.WorldScreen.SelectTile(hunter.x, hunter.y, hunter, false);
                        // Turns the hunter's cell into a map position and moves the camera there,
                        // so the hunter appears on screen along with the selection.
                        host.WorldScreen.GetCamera().SetPosition(host.MapController.GetMap().CellToPosition(hunter.x, hunter.y, true));

                        host.LogDebugFormat(Properties.Resources.clientMessageTrackingNotifier,
                            new object[] { crown.FullName });
                    }
                }
                // Runs whether or not a hunter was found, so the flag always follows the button.
                SetFollowCrown(followCrownButton.Pushed);
            };
        }

        Button pathsButton;
        {
            pathsButton = new Button(Manager);
            pathsButton.Init();

            pathsButton.CanFocus = false;
            pathsButton.Left = left;
            // Stacks this button directly below the follow button; the markers button is placed
            // below this one the same way.
            pathsButton.Top = GetBottomEdge(followCrownButton);
            pathsButton.Width = width;
            pathsButton.Height = height;
            pathsButton.Parent = groupPanel;
            pathsButton.Mode = ButtonMode.PushButton;
            // Starts pushed, so the first click passes the button's new state to the mini map.
            pathsButton.Pushed = true;
            pathsButton.Text = Properties.Resources.guiTextEmpty;
            pathsButton.Glyph = new Glyph(host.GetTexture(ResourceNamesME.removeTargetedPositionBtnIconName));
            pathsButton.Glyph.SizeMode = SizeMode.Stretched;
            pathsButton.ToolTip = new ToolTip(Manager) { Text = Properties.Resources.tooltipBotManagerWindowRemoveTargetedPosition };
            pathsButton.Click += delegate
            {
                // Despite the button's name, this switches the mini map's marker display.
                miniMap.SetShowMarkers(pathsButton.Pushed);
            };
        }

        Button markersButton;
        {
            markersButton = new Button(Manager);
            markersButton.Init();

            markersButton.CanFocus = false;
            markersButton.Left = left;
            markersButton.Top = GetBottomEdge(pathsButton);
            markersButton.Width = width;
            markersButton.Height = height;
            markersButton.Parent = groupPanel;
            markersButton.Mode = ButtonMode.PushButton;
            markersButton.Pushed = true;
            markersButton.Text = Properties.Resources.guiTextEmpty;
            markersButton.Glyph = new Glyph(host.GetTexture(ResourceNamesME.guiButtonMSIcon3));
            markersButton.Glyph.SizeMode = SizeMode.Stretched;
            markersButton.ToolTip = new ToolTip(Manager) { Text = Properties.Resources.tooltipBotManagerWindowToggleRow };
            markersButton.Click += delegate
            {
                miniMap.SetShowTimers(markersButton.Pushed);
            };
        }

        miniMap = new MiniMap(host, huntGrid);
        {
            // Shares the window's name, which is how Collapse finds the mini map by name.
            miniMap.Name = GUINamesMe.botManagerWindow;
            miniMap.BackColor = Color.Transparent;
            miniMap.Color = Color.Transparent;
            miniMap.Left = settingsBar.Width;
            // Fills the client area to the right of the bar, for example a 600-pixel client width
            // leaves 544 pixels for the map.
            miniMap.SetSize(ClientWidth - settingsBar.Width, ClientHeight);
            miniMap.Anchor = Anchors.Top | Anchors.Left | Anchors.Bottom | Anchors.Right;
            miniMap.Parent = this;
            miniMap.Init();
        }
    }
    #endregion

    public override void Collapse()
    {
        base.Collapse();

        // The lookup uses the name given to the mini map in InitControls; the title is reset only
        // if the control is found.
        var miniMapControl = GetControl(GUINamesMe.botManagerWindow);

        if (miniMapControl != null)
        {
            Text = string.Format(Properties.Resources.guiBotManagerWindowTitle);
        }
    }

    public override void Expand()
    {
        base.Expand();

        GetControl(GUINamesMe.botManagerWindow);
    }

    public void RefreshPanel()
    {
        // Needs CreateContent to have run, since miniMap is assigned only in InitControls.
        miniMap.RefreshVisibleTiles();
    }
}

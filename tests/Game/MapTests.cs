using System;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Windows.Forms;
using Microsoft.Xna.Framework;
using Xunit;
using Keys = System.Windows.Forms.Keys;

namespace Tests.Game
{
    /// <summary>The map screen as the player uses it: keys, wheel, drag and clicks in the game window.</summary>
    [Collection("Game")]
    public class MapTests
    {
        /// <summary>The page's bound method that selects a hunter by name.</summary>
        private const string SelectHunter = "-1916524204";

        private readonly GameFixture f;

        public MapTests(GameFixture f)
        {
            this.f = f;
        }

        [Fact]
        public void MapJumpsZoomsPansSelectsAndTogglesNamesAndMinimap()
        {
            this.f.SignIn();
            GameplayScreen map = this.f.OnUi(() => this.f.Game.WorldScreen);
            HuntGrid grid = this.f.OnUi(() => this.f.Game.MapController.GetMap());
            Camera camera = this.f.OnUi(() => map.GetCamera());
            // Zoom is set to 1 first, so one wheel step gives a known 1.4 below.
            this.f.OnUi(() => map.ZoomAt(1f, new Vector2(-1, -1)));

            // Keys take effect on a later frame, so the camera's position is polled; F7 goes to
            // cell (501, 501), F5 to (0, 0).
            GameInput.Press(this.f, Keys.F7);
            this.f.WaitFor(() => camera.GetPosition() == grid.CellToPosition(501, 501, true), "F7 at the far corner");
            GameInput.Press(this.f, Keys.F5);
            this.f.WaitFor(() => camera.GetPosition() == grid.CellToPosition(0, 0, true), "F5 at the first corner");

            // The wheel zooms by the camera's step (up to its limit); a right drag moves the map with the pointer.
            this.f.OnUi(() => GameInput.Raise(this.f.Game.GetForm(), "OnMouseWheel", new MouseEventArgs(MouseButtons.None, 0, 600, 400, 120)));
            // One notch (delta 120) takes zoom from 1 to 1.4, compared to 3 decimals.
            Assert.Equal(1.4f, this.f.OnUi(() => camera.GetZoom()), 3);
            Vector2 moved = this.f.OnUi(() =>
            {
                Vector2 start = camera.GetPosition();
                // The move without buttons sets the pointer's last position, so the drag is
                // measured from x = 600.
                GameInput.Raise(this.f.Game.GetForm(), "OnMouseMove", new MouseEventArgs(MouseButtons.None, 0, 600, 400, 0));
                GameInput.Raise(this.f.Game.GetForm(), "OnMouseDown", new MouseEventArgs(MouseButtons.Right, 1, 600, 400, 0));
                GameInput.Raise(this.f.Game.GetForm(), "OnMouseMove", new MouseEventArgs(MouseButtons.Right, 0, 560, 400, 0));
                GameInput.Raise(this.f.Game.GetForm(), "OnMouseUp", new MouseEventArgs(MouseButtons.Right, 1, 560, 400, 0));
                // The camera moves in world units; times zoom gives screen pixels, so the 40-pixel
                // drag gives 40 on X.
                return (camera.GetPosition() - start) * camera.GetZoom();
            });
            Assert.Equal(40f, moved.X, 1);
            Thread.Sleep(400);

            // A click on a hunter's tile selects the tile (the page gets its tooltip); the page then selects the hunter.
            int mark = this.f.ScriptMark();
            this.f.OnUi(() =>
            {
                // Cell centre to screen through the camera, plus the viewport's offset, because
                // form coordinates include it.
                Vector2 at = Vector2.Transform(grid.CellToPosition(5, 4, true), camera.GetTransform()) + new Vector2(map.GetViewport().X, map.GetViewport().Y);
                GameInput.Raise(this.f.Game.GetForm(), "OnMouseUp", new MouseEventArgs(MouseButtons.Left, 1, (int)at.X, (int)at.Y, 0));
            });
            // The tooltip script has to carry the cell's coordinates and its loot of 1.5.
            this.f.WaitForScript(mark, "addTooltipToHuntercoinMap", "\"y\":4,\"x\":5", "\"loot\":1.5");
            Assert.Equal(new[] { grid.GetCell(5, 4) }, this.f.OnUi(() => grid.GetSelected()));
            this.f.Call(SelectHunter, "Amber.1");
            // Selecting through the page leaves exactly one sprite in that animation set.
            Assert.Single(this.f.OnUi(() => this.f.Game.Animations.GetSprites(StringTable.Get(-1916508176)).ToList()));

            // Ctrl+N hides and shows the hunter names; Ctrl+M opens the minimap side window expanded, and closes it.
            Cell cell = grid.GetCell(5, 4);
            GameInput.Press(this.f, Keys.ControlKey, Keys.N);
            this.f.WaitFor(() => !cell.RenderState.showHunterNames, "names hidden");
            GameInput.Press(this.f, Keys.ControlKey, Keys.N);
            this.f.WaitFor(() => cell.RenderState.showHunterNames, "names shown");
            GameInput.Press(this.f, Keys.ControlKey, Keys.M);
            // The first Ctrl+M opens the window expanded; the second closes it and leaves it
            // collapsed.
            this.f.WaitFor(() => map.MinimapWindow.Visible && !map.MinimapWindow.IsCollapsedState(), "the minimap window expanded");
            GameInput.Press(this.f, Keys.ControlKey, Keys.M);
            this.f.WaitFor(() => !map.MinimapWindow.Visible && map.MinimapWindow.IsCollapsedState(), "the minimap window closed");
        }

        [Fact]
        public void AFrameIsDrawnWhileEveryLayerIsPausedAndADockedWindowFollowsTheScreenSize()
        {
            this.f.SignIn();
            // Draw is a non-public instance method of the game, so it is reached through
            // reflection.
            MethodInfo draw = typeof(MainGame).GetMethod("Draw", BindingFlags.NonPublic | BindingFlags.Instance);
            this.f.OnUi(() =>
            {
                // Only layers that were running get paused, so only those are resumed; the finally
                // resumes them even when Draw throws, leaving the shared game running for later
                // tests.
                var running = this.f.Game.GameLayers.Where(l => !l.isPaused).ToList();
                running.ForEach(l => l.isPaused = true);
                try
                {
                    draw.Invoke(this.f.Game, new object[] { new GameTime() });
                }
                finally
                {
                    running.ForEach(l => l.isPaused = false);
                }
            });

            // A window docked right at a smaller height takes the screen's height when it is resized.
            HuntercoinNetGame.Windows.GUIWindow window = this.f.OnUi(() => this.f.Game.WorldScreen.MinimapWindow);
            // The window's device-reset handler, invoked directly with a null sender to act as a
            // resize.
            MethodInfo resized = typeof(HuntercoinNetGame.Windows.GUIWindow).GetMethod("Graphics_DeviceReset", BindingFlags.NonPublic | BindingFlags.Instance);
            int[] heights = this.f.OnUi(() =>
            {
                // Height and maximum are put back afterwards and the dock set to None, so the
                // shared game's minimap window returns to that size.
                int height = window.Height, maximum = window.MaximumHeight;
                window.SetDock(HuntercoinNetGame.Windows.GUIWindow.Docks.Right);
                window.MaximumHeight = 100;
                window.Height = 100;
                resized.Invoke(window, new object[] { null, EventArgs.Empty });
                int docked = window.Height;
                window.SetDock(HuntercoinNetGame.Windows.GUIWindow.Docks.None);
                window.MaximumHeight = maximum;
                window.Height = height;
                // Both heights are read in the same turn of the game's thread.
                return new[] { window.Manager.ScreenHeight, docked };
            });
            Assert.Equal(heights[0], heights[1]);
        }

        [Fact]
        public void CellsCarryTheMarksOfTheLoadedState()
        {
            this.f.SignIn();
            bool[] marks = this.f.OnUi(() =>
            {
                HuntGrid grid = this.f.Game.MapController.GetMap();
                // These cells match the fixture's loaded state; (100, 100) holds nothing.
                Cell own = grid.GetCell(3, 3), enemy = grid.GetCell(22, 3), moving = grid.GetCell(5, 4), empty = grid.GetCell(100, 100);
                return new[]
                {
                    own.IsOwn && own.OwnTeams[0] && own.HunterCounts[0] == 1 && own.RenderState.teamMarks[0],
                    !enemy.IsOwn && enemy.HunterCounts[1] == 1 && enemy.RenderState.teamMarks[1],
                    moving.HasMovingHunters && !own.HasMovingHunters,
                    grid.GetCell(18, 6).HasCrown,
                    grid.GetCell(10, 10).HasItems && grid.GetCell(10, 10).LootValue == 2.5f,
                    grid.GetCell(1, 12).HasLife() && grid.GetCell(1, 12).Bank.life == 40,
                    grid.GetCell(12, 12).HasHeart,
                    !empty.IsOwn && empty.Hunters.Count == 0 && !empty.HasItems && !empty.HasLife() && !empty.RenderState.hasMarks,
                };
            });
            // One array for all marks, so a failure shows by index which mark was false.
            Assert.Equal(new[] { true, true, true, true, true, true, true, true }, marks);
        }
    }

    /// <summary>Input as the game window's form receives it from the keyboard and mouse.</summary>
    internal static class GameInput
    {
        /// <summary>Holds the keys down for a few frames, then lets them go for a few frames.</summary>
        public static void Press(GameFixture f, params Keys[] keys)
        {
            Form form = f.OnUi(() => f.Game.GetForm());
            f.OnUi(() => Array.ForEach(keys, k => Raise(form, "OnKeyDown", new KeyEventArgs(k))));
            // The pauses let the game's update loop see the keys held, then released, across
            // frames.
            Thread.Sleep(100);
            f.OnUi(() => Array.ForEach(keys, k => Raise(form, "OnKeyUp", new KeyEventArgs(k))));
            Thread.Sleep(100);
        }

        /// <summary>Calls a control's own event method (OnKeyDown, OnMouseUp ...), as its window messages would.</summary>
        public static void Raise(object target, string method, EventArgs e)
        {
            // Only non-public instance methods are found; an unknown name makes GetMethod return
            // null and the Invoke throws.
            target.GetType().GetMethod(method, BindingFlags.Instance | BindingFlags.NonPublic).Invoke(target, new object[] { e });
        }
    }
}

using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Xunit;

namespace Tests.Game
{
    /// <summary>The rules under the map screen: the camera, the path finder and the pulse timer.</summary>
    public class MapRulesTests
    {
        [Fact]
        public void CameraKeepsZoomAndPositionInItsLimitsAndItsTransformInverts()
        {
            Camera camera = new Camera(new Viewport(0, 0, 200, 100));
            camera.SetMaxZoom(2f);
            camera.SetMinZoom(0.5f);
            int changes = 0;
            camera.SubscribeZoomChanged((sender, e) => changes++);
            // Zoom is clamped to [0.5, 2]: 9 becomes 2, the second SetZoom(2) changes nothing and
            // is not counted, and 0.1 becomes 0.5, so two changes.
            camera.SetZoom(9f);
            camera.SetZoom(2f);
            Assert.Equal(2f, camera.GetZoom());
            camera.SetZoom(0.1f);
            Assert.Equal(0.5f, camera.GetZoom());
            Assert.Equal(2, changes);

            camera.SetLimits(new Rectangle(0, 0, 480, 480));
            camera.SetPosition(new Vector2(-50, 900));
            // Update clamps the position to the limits: (-50, 900) becomes (0, 480).
            camera.Update(new GameTime());
            Assert.Equal(new Vector2(0, 480), camera.GetPosition());

            camera.SetZoom(2f);
            camera.SetOrigin(new Vector2(100, 50));
            // Relative to position (0, 480), world (30, 470) is (30, -10); zoom 2 gives (60, -20),
            // and origin (100, 50) gives (160, 30).
            Vector2 screen = Vector2.Transform(new Vector2(30, 470), camera.GetTransform());
            Assert.Equal(new Vector2(160, 30), screen);
            Assert.Equal(new Vector2(30, 470), camera.GetWorldPositionFromScreenPosition(screen));
        }

        [Fact]
        public void PathFinderGoesAroundBlockedCellsAndFindsNoneOutOfAnEnclosedCell()
        {
            HuntGrid grid = new HuntGrid(StringTable.xd(-1916503016), new Texture2D(null, 48, 48));
            // A wall at x = 5 from y = 0 to 8; the only way past is through (5, 9).
            for (short y = 0; y <= 8; y++)
            {
                grid.GetCell(5, y).IsWalkable = false;
            }
            // The eight cells around (20, 20) enclose it.
            foreach (Point p in new[] { new Point(19, 19), new Point(20, 19), new Point(21, 19), new Point(19, 20), new Point(21, 20), new Point(19, 21), new Point(20, 21), new Point(21, 21) })
            {
                grid.GetCell((short)p.X, (short)p.Y).IsWalkable = false;
            }
            PathFinder finder = new PathFinder(grid);

            // Around the wall's end at (5,9): five steps there and five back up, one cell at a time.
            List<Vector2> path = finder.FindPath(new Point(2, 4), new Point(8, 4));
            Assert.Equal(10, path.Count);
            Assert.Equal(new Vector2(8, 4), path.Last());
            Assert.Contains(new Vector2(5, 9), path);
            Assert.All(path, p => Assert.True(grid.GetCell((short)p.X, (short)p.Y).IsWalkable));
            // The start cell is not in the path, so it is put in front for the pairing; every step
            // is one cell in either axis, diagonals included.
            Assert.All(path.Zip(new[] { new Vector2(2, 4) }.Concat(path), (to, from) => Math.Max(Math.Abs(to.X - from.X), Math.Abs(to.Y - from.Y))), step => Assert.Equal(1f, step));

            // No route gives an empty list, not null.
            Assert.Empty(finder.FindPath(new Point(20, 20), new Point(30, 30)));
        }

        [Fact]
        public void PulseTimerRunsOnceAndItsHandlerCanStartTheNextRun()
        {
            // As the loading screen uses it: each finished run turns the curve around.
            PulseTimer timer = new PulseTimer(PulseCurve.Rising, PulseDirection.Forward, 2f);
            int runs = 0;
            timer.Elapsed = t =>
            {
                runs++;
                t.SetCurve(t.GetCurve() == PulseCurve.Rising ? PulseCurve.Falling : PulseCurve.Rising);
            };
            // Over 2 seconds, 0.5 s gives 0.25; 1.5 s more ends the run, and the handler flips to
            // Falling, so the next 0.5 s gives 1 - 0.25 = 0.75.
            timer.OnUpdate(0.5);
            Assert.Equal(0.25f, timer.GetValue());
            timer.OnUpdate(1.5);
            Assert.Equal(1, runs);
            timer.OnUpdate(0.5);
            Assert.Equal(0.75f, timer.GetValue());

            // Backward over 1 s: 0.25 s gives 0.75.
            PulseTimer held = new PulseTimer(PulseCurve.Rising, PulseDirection.Backward, 1f);
            held.OnUpdate(0.25);
            Assert.Equal(0.75f, held.GetValue());
            // Without a handler that starts another run, the value stays at 0 after its run ends.
            held.OnUpdate(5);
            held.OnUpdate(5);
            Assert.Equal(0f, held.GetValue());
        }
    }
}

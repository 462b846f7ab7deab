using System;
using System.Collections.Specialized;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Reflection;
using Xunit;

namespace Tests.Game
{
    /// <summary>Start-up, the single-instance channel and the link commands (UriCommandHandler).</summary>
    [Collection("Game")]
    public class StartTests
    {
        // Link authorities and query keys (hidden id texts) as UriCommandHandler reads them.
        private const string SessionSettings = "-1916507641";
        private const string X = "-1916507409";
        private const string Y = "-1916507417";
        private const string Zoom = "-1916507436";
        private const string HunterName = "-1916526097";
        private const string Path = "-1916507894";

        private readonly GameFixture f;

        public StartTests(GameFixture f)
        {
            this.f = f;
        }

        [Fact]
        public void LoadingLayerMakesWayForTheMapScreen()
        {
            // After start only the map screen is a layer; the loading screen object remains but is
            // no longer one.
            Assert.True(this.f.OnUi(() => this.f.Game.GameLayers.SequenceEqual(new GameScene[] { this.f.Game.WorldScreen })));
            Assert.NotNull(this.f.Game.LoadingScreen);
        }

        [Fact]
        public void SecondLaunchHandsItsLinkToTheFirst()
        {
            int mark = this.f.ScriptMark();
            // A second game started with a link has to hand the link to the running one and exit
            // with 0 within 30 seconds.
            ProcessStartInfo start = new ProcessStartInfo("mono", "HuntercoinNetGame.exe game://" + SessionSettings + "/")
            {
                UseShellExecute = false,
                WorkingDirectory = AppDomain.CurrentDomain.BaseDirectory,
            };
            using (Process second = Process.Start(start))
            {
                Assert.True(second.WaitForExit(30000), "the second launch did not exit");
                Assert.Equal(0, second.ExitCode);
            }
            // The link's command opens the session-settings dialog of the page.
            this.f.WaitForScript(mark, "-1916518706.-1916520101");
        }

        [Fact]
        public void LinkCommandsSelectTileSelectAndTargetHunters()
        {
            this.f.SignIn();
            HuntGrid grid = this.f.OnUi(() => this.f.Game.MapController.GetMap());

            this.Link("HandleSelectTile", X, "5", Y, "7", Zoom, "1");
            Assert.True(this.f.OnUi(() => grid.GetCell(5, 7).IsSelected));

            this.Link("HandleSelectHunter", HunterName, "Ruby.1");
            // The tile under Ruby.1's current position is the one selected.
            Assert.True(this.f.OnUi(() => grid.GetCell(this.f.Status.FindHunter("Ruby.1").x, this.f.Status.FindHunter("Ruby.1").y).IsSelected));

            this.Link("HandleTargetHunter", HunterName, "Ruby.0");
            Assert.Contains(this.f.OnUi(() => this.f.Status.TargetedHunterManager.GetTargets().ToList()), t => t.Hunter.Player.Name == "Ruby" && t.Hunter.Name == "0");
            // The target is removed again so later tests start without it.
            this.f.OnUi(() => this.f.Status.RemoveTarget(this.f.Status.FindHunter("Ruby.0")));
        }

        [Fact]
        public void LinkWalkRefusesAPathLeavingTheMap()
        {
            this.f.SignIn();
            // Reads Amber.0's queued updates on the game's thread at each call.
            Func<int> queued = () => this.f.OnUi(() => this.f.Status.MyTroopsManager.FindUserPlayer("Amber.0").QueuedUpdates.GetAllItems().Count());
            int before = queued();
            int mark = this.f.ScriptMark();
            // Points are "x;y" separated by spaces; x = 600 lies past the map's far corner at cell
            // 501.
            this.Link("HandleSendToCity", HunterName, "Amber.0", Path, "4;4 600;5");
            // The page's refusal script arrives, and nothing was queued.
            this.f.WaitForScript(mark, "-1916508036");
            Assert.Equal(before, queued());
        }

        /// <summary>
        /// Runs a link command's handler with the parameters a link's query gives it. The query's
        /// pattern is hidden text, so links here carry no parameters of their own.
        /// </summary>
        private void Link(string handler, params string[] pairs)
        {
            NameValueCollection parameters = new NameValueCollection();
            // Read as key, value pairs; an odd count makes the last key's value index run past the
            // array and throw.
            for (int i = 0; i < pairs.Length; i += 2)
            {
                parameters.Add(pairs[i], pairs[i + 1]);
            }
            // Handlers are non-public instance methods, called through reflection on the game's
            // thread.
            MethodInfo method = typeof(UriCommandHandler).GetMethod(handler, BindingFlags.NonPublic | BindingFlags.Instance);
            this.f.OnUi(() => method.Invoke(this.f.Game.UriCommandHandler, new object[] { parameters }));
        }
    }
}

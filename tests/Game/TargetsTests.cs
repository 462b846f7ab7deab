using System;
using System.Collections.Generic;
using System.Linq;
using HuntercoinNetGame.Entity;
using Microsoft.Xna.Framework;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Xunit;

namespace Tests.Game
{
    /// <summary>Targeted enemy hunters and pending names, through the page's bound methods and the daemon stand-in.</summary>
    [Collection("Game")]
    public class TargetsTests
    {
        private const string TargetHunter = "-1916524255";
        private const string SelectTarget = "-1916524237";
        private const string SetShowPath = "-1916524076";
        private const string SetPathColor = "-1916524061";
        private const string RemoveTarget = "-1916524156";

        private readonly GameFixture f;

        public TargetsTests(GameFixture f)
        {
            this.f = f;
        }

        [Fact]
        public void TargetedHunterPathShowsHidesTakesAColourAndGoesWithTheTarget()
        {
            this.f.SignIn();
            int mark = this.f.ScriptMark();
            Assert.True((bool)this.f.Call(TargetHunter, "Ruby.1"));
            this.f.WaitForScript(mark, "-1916518745", "\"color\":1", "\"showPath\":true");
            // The page names a target by the full name it was sent.
            string name = this.f.OnUi(() => this.f.Status.TargetedHunterManager.GetTargets().Single().Hunter.FullName);
            string label = TargetedHunter.PATH_PREFIX + name;
            Assert.Equal(Color.Aqua, this.f.OnUi(() => this.f.Game.PathOverlay.FindPathNamed(label)?.Tint));

            this.f.Call(SetPathColor, name, "#FF0000");
            Assert.Equal(Color.Red, this.f.OnUi(() => this.f.Game.PathOverlay.FindPathNamed(label)?.Tint));
            this.f.Call(SetShowPath, name, false);
            Assert.Null(this.f.OnUi(() => this.f.Game.PathOverlay.FindPathNamed(label)));
            this.f.Call(SetShowPath, name, true);
            Assert.Equal(Color.Red, this.f.OnUi(() => this.f.Game.PathOverlay.FindPathNamed(label)?.Tint));
            Assert.Equal("Ruby.1", this.f.OnUi(() =>
            {
                Awesomium.Core.WebCore.InvokeBoundMethod(SelectTarget, "Ruby.1");
                return this.f.Status.SelectedTarget.Player.Name + "." + this.f.Status.SelectedTarget.Name;
            }));

            mark = this.f.ScriptMark();
            this.f.Call(RemoveTarget, "Ruby.1");
            this.f.WaitForScript(mark, "-1916518745", "\"hunters\":[]");
            Assert.Empty(this.f.OnUi(() => this.f.Status.TargetedHunterManager.GetTargets().ToList()));
            Assert.Null(this.f.OnUi(() => this.f.Game.PathOverlay.FindPathNamed(label)));
        }

        /// <summary>Every hunter's full name is the same hidden-format text here, so targets are told apart by player and hunter name.</summary>
        [Fact]
        public void TargetsStayOnTheirHuntersAcrossBlocks()
        {
            this.f.SignIn();
            Assert.True((bool)this.f.Call(TargetHunter, "Ruby.1"));
            Assert.True((bool)this.f.Call(TargetHunter, "Sapphire.1"));
            int height = this.f.OnUi(() => this.f.Status.GameStatus.RoundNumber);
            Hunter before = this.f.OnUi(() => this.f.Status.FindHunter("Ruby.1"));
            this.f.Daemon("generate", "1");
            this.f.WaitForBlock(height + 1);

            // The next block's copy of a hunter is the same hunter, as a key too.
            Hunter after = this.f.OnUi(() => this.f.Status.FindHunter("Ruby.1"));
            Assert.NotSame(before, after);
            Assert.Single(new HashSet<Hunter> { before, after });

            Assert.Equal(new[] { "Ruby.1", "Sapphire.1" }, this.f.OnUi(() => this.f.Status.TargetedHunterManager.GetTargets().Select(t => t.Hunter.Player.Name + "." + t.Hunter.Name).ToList()));
            Assert.True(this.f.OnUi(() => this.f.Game.MapController.GetMap().GetCell(18, 6).TargetTeams[1]));
            this.f.Call(RemoveTarget, "Ruby.1");
            this.f.Call(RemoveTarget, "Sapphire.1");
            Assert.False(this.f.OnUi(() => this.f.Game.MapController.GetMap().GetCell(18, 6).IsTargeted));
        }

        [Fact]
        public void TargetingAnUnknownHunterAnswersFalseAndLogsIt()
        {
            this.f.SignIn();
            int mark = this.f.ScriptMark();
            Assert.False((bool)this.f.Call(TargetHunter, "Nobody.1"));
            this.f.WaitForScript(mark, "Nobody.1");
        }

        /// <summary>
        /// Another player's move in the daemon's pending list reaches the pending-name cache, gives a
        /// route from the hunter through its waypoints, and leaves the cache once a block confirms it.
        /// </summary>
        [Fact]
        public void PendingNamesFollowTheDaemonsPendingListAndGiveTheirRoutes()
        {
            this.f.SignIn();
            PendingNameSyncer syncer = this.f.Status.PendingTrackerManager;
            string value = new JObject { ["1"] = new JObject { [StringTable.GetString(-1916506820)] = new JArray(17, 7, 15, 9) } }.ToString(Formatting.None);
            this.f.OnUi(() => syncer.SetPollInterval(200));
            try
            {
                // The loop takes the new interval after the sleep it is in (up to the old 5 s), and the
                // daemon stand-in confirms pending operations at each of its blocks: the update follows
                // its second block from now, so the loop polls during the update's whole block.
                for (int i = 0; i < 2; i++)
                {
                    int height = (int)this.f.Daemon("getblockcount");
                    this.f.WaitFor(() => (int)this.f.Daemon("getblockcount") > height, "a daemon block");
                }
                string txid = (string)this.f.Daemon("name_update", "Ruby", value);
                PendingName pending = null;
                this.f.WaitFor(() => syncer.GetPending().TryGetValue(txid, out pending), "the pending name");

                PendingNameUpdate update = pending.PendingNameUpdates.Single();
                Assert.Equal(new[] { 17, 7, 15, 9 }, update.GetPathPoints());
                PathVisualizer route = this.f.OnUi(() =>
                {
                    Hunter hunter = this.f.Status.FindHunter("Ruby.1");
                    return syncer.CreateRoute(this.f.Status.GameStatus.RoundNumber, this.f.Game.WorldScreen.PathBuilder, hunter, update, false);
                });
                Assert.Equal(PendingNameSyncer.BuildLabel(this.f.OnUi(() => this.f.Status.FindHunter("Ruby.1").FullName)), route.Label);
                HuntGrid grid = this.f.OnUi(() => this.f.Game.MapController.GetMap());
                Assert.Equal(grid.CellToPosition(18, 6, true), route.Path.Points.First().coordinate);
                Assert.Equal(grid.CellToPosition(15, 9, true), route.Path.Points.Last().coordinate);

                this.f.Daemon("generate", "1");
                this.f.WaitFor(() => !syncer.GetPending().ContainsKey(txid), "the confirmed name to leave the cache");
            }
            finally
            {
                this.f.OnUi(() => syncer.SetPollInterval(5000));
            }
        }
    }
}

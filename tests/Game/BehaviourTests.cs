using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Awesomium.Core;
using HuntercoinNetGame.Entity;
using Microsoft.Xna.Framework;
using Newtonsoft.Json.Linq;
using Xunit;

namespace Tests.Game
{
    /// <summary>
    /// Behaviours in the game: the plug-in from the Behaviours folder and its configurations, through
    /// the methods GameBrowserForm binds for the page.
    /// </summary>
    [Collection("Game")]
    public class BehaviourTests
    {
        /// <summary>
        /// Names of the methods the page calls, passed as they stand to f.Call.
        /// </summary>
        private const string Configurations = "-1916525305";
        private const string SaveConfiguration = "-1916525279";
        private const string DeleteConfiguration = "-1916525118";
        private const string ConfigurationNames = "-1916525220";
        private const string AssignBehaviours = "-1916525177";
        private const string GameActions = "-1916525493";
        private const string PerformAction = "-1916525467";
        private const string GridEvent = "-1916525558";
        private const string TeamBehavioursEnabled = "-1916524834";
        private const string HunterActions = "-1916525142";

        private readonly GameFixture f;

        public BehaviourTests(GameFixture fixture)
        {
            this.f = fixture;
            this.f.SignIn();
            // The own teams reach the behaviours with the first block they run.
            this.f.WaitFor(() => this.f.Status.BotManager.IsTeamBehavioursEnabled("Amber"), "the own team Amber in the behaviours");
        }

        [Fact]
        public void SavedCommanderListsTheBlocksBanksAndAGridClickSelectsTheBank()
        {
            JObject bankList = (JObject)JArray.Parse((string)this.f.Call(GameActions)).Single(a => (string)a["name"] == "Show Bank List");
            // The mark is taken before the action, so WaitForScript only sees scripts run after
            // it.
            int mark = this.f.ScriptMark();

            Assert.Equal("{\"error\":null}", (string)this.f.Call(PerformAction, Request(bankList, "Show Bank List")));
            // The bank at 12;1 is the row value the grid click below sends back.
            this.f.WaitForScript(mark, "\"tag\":\"BankList\"", "{\"Life\":25,\"Coordinate\":\"12;1\"}");

            // returnedValue is "x;y", so "12;1" should select the cell with X 12 and Y 1.
            this.f.Call(GridEvent, "{\"action\":\"RowClick\",\"reference\":\"" + bankList["instanceId"] + "\",\"tag\":\"BankList\",\"returnedValue\":\"12;1\"}");
            Cell selected = this.f.OnUi(() => this.f.Game.MapController.GetMap().GetSelected().Single());
            Assert.Equal(new[] { 12, 1 }, new int[] { selected.GetX(), selected.GetY() });
        }

        [Fact]
        public void ConfigurationIsSavedToTheBehavioursFolderListedAndDeleted()
        {
            // An empty Id saves a new configuration; the reply's reference holds the id it was
            // given.
            JObject saved = JObject.Parse((string)this.f.Call(SaveConfiguration, "{\"Id\":\"" + Guid.Empty + "\",\"BehaviourName\":\"Collector\",\"ConfigurationName\":\"Home loot\",\"Properties\":{\"TargetArea\":\"10;10\",\"MaxLoot\":\"3\"}}"));
            string id = (string)saved["reference"];
            Assert.Null((string)saved["error"]);
            Assert.Contains(id, File.ReadAllText(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Behaviours", GlobalSettings.BehavioursConfigurationFilename)));
            Assert.Contains("{\"id\":\"" + id + "\",\"name\":\"Home loot\"}", (string)this.f.Call(ConfigurationNames, "Collector"));
            Assert.Contains("\"name\":\"Collector\"", (string)this.f.Call(Configurations));

            // Deleting is not idempotent: the same id deleted a second time answers "Configuration
            // not found".
            Assert.Equal("{\"error\":null}", (string)this.f.Call(DeleteConfiguration, id));
            Assert.DoesNotContain(id, (string)this.f.Call(ConfigurationNames, "Collector"));
            Assert.Equal("{\"error\":\"Configuration not found\"}", (string)this.f.Call(DeleteConfiguration, id));
        }

        [Fact]
        public void SingleConfigurationBehaviourTakesNoSecondActiveConfiguration()
        {
            // Id of the Commander configuration that already exists.
            string commander = (string)JObject.Parse((string)this.f.Call(Configurations))["behaviours"].Single(b => (string)b["name"] == "Commander")["configurations"][0]["id"];

            // A second Commander configuration is refused, and its reference stays the empty id it
            // was sent with.
            JObject second = JObject.Parse((string)this.f.Call(SaveConfiguration, Commander(Guid.Empty.ToString())));
            Assert.Equal("Behaviour Commander allows only one active configuration", (string)second["error"]);
            Assert.Equal(Guid.Empty.ToString(), (string)second["reference"]);
            // Saving the existing Commander under its own id is accepted and keeps that id.
            Assert.Equal(commander, (string)JObject.Parse((string)this.f.Call(SaveConfiguration, Commander(commander)))["reference"]);
        }

        [Fact]
        public void UnknownConfigurationInstanceAndHunterAnswerWithTheirErrors()
        {
            string unknown = Guid.NewGuid().ToString();
            Assert.Equal("Configuration " + unknown + " not found", (string)JObject.Parse((string)this.f.Call(SaveConfiguration, "{\"Id\":\"" + unknown + "\",\"BehaviourName\":\"Collector\",\"ConfigurationName\":\"x\"}"))["error"]);
            Assert.Equal("{\"error\":\"Behaviour with instance id " + unknown + " not found\"}", (string)this.f.Call(PerformAction, Request(new JObject { ["instanceId"] = unknown }, "Collect")));
            // An empty behaviour list; the unknown hunter is what answers the error.
            Assert.Equal("{\"error\":\"Hunter not found\"}", (string)this.f.Call(AssignBehaviours, "Nobody.0", new JSValue(new JSValue[0])));
        }

        [Fact]
        public void TeamBehavioursAreDisabledAndEnabledByName()
        {
            this.f.Call(TeamBehavioursEnabled, "Amber", false);
            Assert.False(this.f.OnUi(() => this.f.Status.BotManager.IsTeamBehavioursEnabled("Amber")));
            this.f.Call(TeamBehavioursEnabled, "Amber", true);
            Assert.True(this.f.OnUi(() => this.f.Status.BotManager.IsTeamBehavioursEnabled("Amber")));
        }

        [Fact]
        public void GeneratedTeamNamesDifferFromOneAttemptToTheNext()
        {
            // Both names come from one UI call with the same arguments, so only the generator can
            // make them differ.
            string[] names = this.f.OnUi(() => new[] { this.f.Status.BotManager.GenerateTeamName("T", null, null, 1), this.f.Status.BotManager.GenerateTeamName("T", null, null, 1) });
            Assert.Equal(10, names[0].Length);
            Assert.NotEqual(names[0], names[1]);
        }

        [Fact]
        public void MoveSentToTheDaemonComesBackPendingAsPathAndDestruct()
        {
            // Items are queued for team Amber, and pending names are read back for the same team.
            MapItemCollection moves = new MapItemCollection("Amber");
            // The path 3;3, 4;4, 5;5 starts at the hunter's own cell, and that start point comes
            // back dropped: the pending update holds the flat x,y list 4,4,5,5.
            moves.AddPath("1", new Vector2(3, 3), new List<Vector2> { new Vector2(3, 3), new Vector2(4, 4), new Vector2(5, 5) }, MapItemCollection.ItemState.Queued);
            moves.AddMarker("2", MapItemCollection.ItemState.Queued);
            List<PendingNameUpdate> updates = null;
            // The daemon stand-in confirms its pending operations at each block, so a block between
            // sending and reading takes one more try.
            for (int i = 0; i < 3 && updates == null; i++)
            {
                string error;
                Assert.True(this.f.Game.DaemonHost.SendUpdate(moves, null, out error), error);
                // Stays null until a name_update operation is listed, which ends the loop.
                updates = this.f.Game.DaemonHost.GetPendingNames("Amber").FirstOrDefault(p => p.op == "name_update")?.PendingNameUpdates;
            }

            Assert.Equal(new[] { 4, 4, 5, 5 }, updates.Single(u => u.GetName() == "1").GetPathPoints());
            Assert.True(updates.Single(u => u.GetName() == "2").HasValue());
        }

        /// <summary>
        /// The action sums the loot on the tiles of the hunter's path, which the SDK reads in grid
        /// cells: Ruby.1 walks from 18;6 to 14;8, where 1 HUC lies.
        /// </summary>
        [Fact]
        public void EstimateLootOnAnEnemySumsTheLootOnItsPath()
        {
            JObject estimate = (JObject)JArray.Parse((string)this.f.Call(HunterActions, "Ruby.1", "EnemyHunter")).Single(a => (string)a["name"] == "Estimate Loot");
            // Request builds a Generic request; the context is then turned to the enemy hunter
            // Ruby.1.
            JObject request = JObject.Parse(Request(estimate, "Estimate Loot"));
            request["Context"] = "EnemyHunter";
            request["ContextId"] = "Ruby.1";
            int mark = this.f.ScriptMark();
            this.f.Call(PerformAction, request.ToString());
            this.f.WaitForScript(mark, "Ruby.1's path", "Actual: 1 HUC");
        }

        private static string Request(JObject action, string name)
        {
            // The action takes no parameters here, but the request still carries an empty
            // Parameters object.
            return new JObject { ["Context"] = "Generic", ["ActionName"] = name, ["OwnerBehaviourInstanceId"] = action["instanceId"], ["Parameters"] = new JObject() }.ToString();
        }

        private static string Commander(string id)
        {
            return "{\"Id\":\"" + id + "\",\"BehaviourName\":\"Commander\",\"ConfigurationName\":\"Commander\",\"Properties\":{\"Active\":\"on\"}}";
        }
    }
}

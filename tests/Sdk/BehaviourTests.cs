using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using HuntercoinME.Behaviour.SDK;
using HuntercoinME.Behaviour.SDK.Model;
using Xunit;

namespace Tests.Sdk
{
    /// <summary>
    /// The behaviour SDK's manager against a test game service, without the running game.
    /// </summary>
    public class BehaviourTests
    {
        /// <summary>
        /// Fixed ids, so each configuration can be looked up by its Guid.
        /// </summary>
        private const string CommanderId = "11111111-1111-1111-1111-111111111111";
        private const string CollectorId = "22222222-2222-2222-2222-222222222222";
        private const string ScaryId = "33333333-3333-3333-3333-333333333333";
        private const string DepositorId = "44444444-4444-4444-4444-444444444444";

        /// <summary>
        /// All property values are strings; Scary has none and runs on its defaults.
        /// </summary>
        private const string Configurations = @"[
  { ""Id"": """ + CommanderId + @""", ""BehaviourName"": ""Commander"", ""ConfigurationName"": ""cmd"", ""Properties"": { ""Active"": ""on"", ""ScaryActionEnabled"": ""false"" } },
  { ""Id"": """ + CollectorId + @""", ""BehaviourName"": ""Collector"", ""ConfigurationName"": ""col"",
    ""Properties"": { ""TargetAreaX"": ""10"", ""TargetAreaY"": ""12"", ""MaxDistanceFromTargetArea"": ""2"", ""MaxLoot"": ""5"", ""MaxBankDistance"": ""30"" } },
  { ""Id"": """ + ScaryId + @""", ""BehaviourName"": ""Scary"", ""ConfigurationName"": ""shy"", ""Properties"": { } },
  { ""Id"": """ + DepositorId + @""", ""BehaviourName"": ""Depositor"", ""ConfigurationName"": ""dep"", ""Properties"": { ""Home"": ""1;1"" } }
]";

        private static BehaviourConfiguration Configuration(TestGameService service, string id)
        {
            return service.GetConfiguration(Guid.Parse(id));
        }

        [Fact]
        public void Signed_plugin_is_admitted_and_unsigned_dll_refused()
        {
            // A unique folder per run, so scans never see another run's files.
            var folder = Directory.CreateDirectory(System.IO.Path.Combine(System.IO.Path.GetTempPath(), "sdk-scan-" + Guid.NewGuid())).FullName;
            // The plugin and a second assembly that is not signed with the plugin's key.
            foreach (var assembly in new[] { typeof(HuntercoinME.GalteRen.Scary.Scary).Assembly, typeof(AnimationLibrary.AnimatedSprite).Assembly })
                File.Copy(assembly.Location, System.IO.Path.Combine(folder, System.IO.Path.GetFileName(assembly.Location)));
            var service = new TestGameService();
            var manager = new BehavioursManager(service);

            manager.ScanBehavioursFolder(folder);

            // Sorted, so the check does not depend on scan order.
            Assert.Equal(new[] { "Collector", "Commander", "Commander_Follower", "Commander_GoAndDestroy", "Depositor", "Scary" },
                manager.GetAssignableBehavioursDefinitions(false).Select(d => d.Name).OrderBy(n => n));
            // The unsigned DLL is skipped and reported through the service's errors, not thrown.
            Assert.Contains(service.Errors, e => e.Contains("AnimationLibrary.dll") && e.Contains("isn't signed with expected key"));

            // A copy changed after signing still declares the key, but its signature fails.
            var tampered = Directory.CreateDirectory(folder + "-tampered").FullName;
            var plugin = System.IO.Path.Combine(tampered, "HuntercoinME.dll");
            byte[] image = File.ReadAllBytes(typeof(HuntercoinME.GalteRen.Scary.Scary).Assembly.Location);
            // ASCII decoding maps one byte to one char, so the text's index is its byte offset; if
            // the text were absent, the index is -1 and the write throws.
            int text = System.Text.Encoding.ASCII.GetString(image).IndexOf("reachable bank", StringComparison.Ordinal);
            image[text] = (byte)'R';
            File.WriteAllBytes(plugin, image);
            service = new TestGameService();
            manager = new BehavioursManager(service);
            manager.ScanBehavioursFolder(tampered);
            // One changed byte after signing keeps the plugin out entirely.
            Assert.Empty(manager.GetAssignableBehavioursDefinitions(false));
            Assert.Contains(service.Errors, e => e.Contains(plugin) && e.Contains("isn't signed with expected key"));
        }

        [Fact]
        public void Configurations_parse_and_commander_exposes_its_actions()
        {
            var service = TestGameService.WithManager(Configurations);
            var manager = service.Manager;

            Assert.True(manager.ExistsGenericBehaviourInstance("Commander", Guid.Parse(CommanderId)));
            // TargetAreaX and TargetAreaY are merged into TargetArea "10;12", and the separate
            // keys are gone.
            Assert.Equal("10;12", Configuration(service, CollectorId)["TargetArea"]);
            Assert.Null(Configuration(service, CollectorId)["TargetAreaX"]);
            Assert.Equal(new[] { "Go To Bank", "Collect", "Estimate Loot", "Expand Path", "Follow", "Go And Destroy", "Go To Coordinate" },
                manager.GetGenericBehavioursActions(BehaviourActionContext.MyHunter).Select(a => a.Name));
            // The Players actions come as JSON text.
            Assert.Contains("\"Show Enemy List\"", manager.GetJsonBehavioursActions(null, BehaviourActionContext.Players));

            // A configuration file that another program holds open for reading is still read.
            var file = System.IO.Path.GetTempFileName();
            // The configuration name is changed, so its value proves the file was read again.
            File.WriteAllText(file, Configurations.Replace("\"col\"", "\"held\""));
            // The holder shares only reading, so the load succeeds only when the manager opens the
            // file for reading.
            using (new FileStream(file, FileMode.Open, FileAccess.Read, FileShare.Read))
                manager.LoadConfigurationFromFile(file);
            Assert.Equal("held", Configuration(service, CollectorId).ConfigurationName);
        }

        [Fact]
        public void Collector_goes_to_target_area_searches_coins_then_goes_to_bank()
        {
            var service = TestGameService.WithManager(Configurations);
            var manager = service.Manager;
            var targetArea = new Coordinate(10, 12);

            manager.UpdateGameStatus(new List<MyTeam> { TestGameService.MyTeam(true, 2, 2) }, TestGameService.State(1));
            manager.AssignBehaviour("alpha.0", Configuration(service, CollectorId));
            manager.ProcessBehaviours();
            // Far from the area, the collector's one move goes straight to it.
            Assert.Equal(new[] { targetArea }, service.Moves.Last().Item2);

            // In the area with two coins in range and one beyond: the nearest first, ties to the
            // larger amount.
            var state = TestGameService.State(2);
            // From (10, 11), both (11, 12) and (9, 10) are one step away, so the larger amount 2
            // goes first; (20, 20) lies beyond MaxDistanceFromTargetArea 2 of (10, 12).
            foreach (var loot in new[] { new Loot(11, 12, 1), new Loot(9, 10, 2), new Loot(20, 20, 9) })
            {
                state.Loots.Add(loot);
                // Each loot is put both in the state's list and on its cell.
                state.GetAt(loot.Coordinate).LootValue = loot.Amount;
            }
            manager.UpdateGameStatus(new List<MyTeam> { TestGameService.MyTeam(false, 10, 11) }, state);
            manager.ProcessBehaviours();
            Assert.Equal(new[] { new Coordinate(9, 10), new Coordinate(11, 12) }, service.Moves.Last().Item2);

            // Full: to the nearest bank, then back to the area.
            state = TestGameService.State(3);
            state.Banks.Add(new Bank(15, 10, 20));
            state.GetAt(new Coordinate(15, 10)).BankLife = 20;
            // With 6 against MaxLoot 5 the collector is full.
            manager.UpdateGameStatus(new List<MyTeam> { TestGameService.MyTeam(false, 9, 10, 6, new Coordinate(11, 12)) }, state);
            manager.ProcessBehaviours();
            // The first two moves came from the earlier rounds; this round adds the bank trip and
            // the return.
            var moves = service.Moves.Skip(2).ToList();
            Assert.Equal(new[] { new Coordinate(15, 10) }, moves[0].Item2);
            Assert.Equal(new[] { targetArea }, moves[1].Item2);
            Assert.True(moves[1].Item3);
            // The collector stays the hunter's only behaviour after the bank trip.
            Assert.Single(service.FindMyHunter("alpha.0").Behaviours);
        }

        [Fact]
        public void Depositor_left_at_its_defaults_stays_in_the_bank_to_recycle()
        {
            var service = TestGameService.WithManager(Configurations);
            var state = TestGameService.State(1);
            state.Banks.Add(new Bank(15, 10, 20));
            state.GetAt(new Coordinate(15, 10)).BankLife = 20;

            // The hunter already stands on the bank at (15, 10), so two rounds produce no move.
            service.Manager.UpdateGameStatus(new List<MyTeam> { TestGameService.MyTeam(true, 15, 10, 6) }, state);
            service.Manager.AssignBehaviour("alpha.0", Configuration(service, DepositorId));
            service.Manager.ProcessBehaviours();
            service.Manager.ProcessBehaviours();

            Assert.Empty(service.Moves);
        }

        [Fact]
        public void Scary_runs_away_from_an_enemy_within_warning_distance()
        {
            var service = TestGameService.WithManager(Configurations);
            var enemies = new Team { Name = "beta", Color = TeamColor.Red };
            enemies.Hunters.Add(TestGameService.Hunter(enemies, 1, 16, 10, 0, new Coordinate(10, 10)));

            service.Manager.UpdateGameStatus(new List<MyTeam> { TestGameService.MyTeam(true, 10, 10) }, TestGameService.State(1, enemies));
            service.Manager.AssignBehaviour("alpha.0", Configuration(service, ScaryId));
            service.Manager.ProcessBehaviours();

            // The retreat starts at the hunter's cell and ends more than 5 away from (15, 10).
            var retreat = service.Moves.Single().Item2;
            Assert.Equal(new Coordinate(10, 10), retreat.First());
            Assert.True(retreat.Last().Distance(new Coordinate(15, 10)) > 5);
            Assert.Single(service.Chats);
            // The flight also sends one chat message and updates the alpha team.
            Assert.Contains("alpha", service.TeamUpdates);
        }

        [Fact]
        public void Collect_action_assigns_a_collector_to_the_hunter()
        {
            var service = TestGameService.WithManager(Configurations);
            var manager = service.Manager;
            manager.UpdateGameStatus(new List<MyTeam> { TestGameService.MyTeam(true, 2, 2) }, TestGameService.State(1));
            manager.AssignBehaviour("alpha.0", Configuration(service, ScaryId));
            // RemoveOtherBehaviours replaces Scary, and StartNow makes the collector move in this
            // same call.
            var parameters = new Dictionary<string, string> { { "TargetArea", "10;12" }, { "MaxLoot", "5" }, { "RemoveOtherBehaviours", "on" }, { "StartNow", "on" }, { "WhenCoinsEnd", "GoToBank" } };
            var request = new BehaviourActionRequest(manager.GetGenericBehaviourInstance("Commander", Guid.Parse(CommanderId)).InstanceId,
                BehaviourActionContext.CurrentHunter, "alpha.0", "Collect", parameters);

            string error;
            // A null error means the action was performed.
            manager.PerformBehaviourAction(request, out error);

            Assert.Null(error);
            var collector = service.FindMyHunter("alpha.0").Behaviours.Single();
            Assert.Equal("Collector", collector.Name);
            // The details start with the area, the max loot and what to do when coins run out.
            Assert.StartsWith("Collector (10;12)x0 max 5 GoToBank", collector.GetInstanceDetails());
            Assert.Equal(new[] { new Coordinate(10, 12) }, service.Moves.Single().Item2);
            Assert.Equal(new[] { "alpha" }, service.TeamUpdates);
        }
    }
}

using System;
using System.IO;
using Microsoft.Xna.Framework.Audio;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Xunit;

namespace Tests.Game
{
    /// <summary>Alarms, the scoreboard and subscription plans, through the page's bound methods.</summary>
    [Collection("Game")]
    public class AlarmsScoresPlansTests
    {
        private const string GetAlarmSettings = "-1916524472";
        private const string SetAlarmSettings = "-1916524463";
        private const string PreviewAlarm = "-1916524521";
        private const string GetPlayerScores = "-1916524482";
        private const string GetSubscriptionPlan = "-1916523645";

        private readonly GameFixture f;

        public AlarmsScoresPlansTests(GameFixture f)
        {
            this.f = f;
        }

        /// <summary>
        /// With the range widened to reach the enemies, the next block sounds the enemy alarm and
        /// shows the enemy-near tray icon while the settings enable it, and no alarm once they
        /// disable it.
        /// </summary>
        [Fact]
        public void EnemyAlarmPlaysOnlyWhileTheSettingsEnableIt()
        {
            this.f.SignIn();
            SoundEffect sound = this.AlarmSound(AlarmSoundPlayer.AlarmType.EnemyApproaching);
            try
            {
                this.f.Call(SetAlarmSettings, AlarmSettingsJson(true, 20));
                int mark = this.f.ScriptMark();
                this.f.Call(GetAlarmSettings);
                this.f.WaitForScript(mark, "-1916532226", "\"EnemyApproachRange\":20");
                this.WaitForNextBlock();
                Assert.Equal(SoundState.Playing, sound.LastInstance?.State);
                // The tray shows the enemy-near icon (the game's embedded resource) in place of the window's.
                Assert.NotNull(this.f.OnUi(() => this.f.Game.GetTrayIcon().Icon));

                this.f.Call(SetAlarmSettings, AlarmSettingsJson(false, 20));
                SoundEffectInstance last = sound.LastInstance;
                this.WaitForNextBlock();
                Assert.Same(last, sound.LastInstance);
            }
            finally
            {
                this.f.Call(SetAlarmSettings, AlarmSettingsJson(true, 6));
            }
        }

        [Fact]
        public void AlarmPreviewStartsTheAlarmAndStopOnlyStopsIt()
        {
            SoundEffect sound = this.AlarmSound(AlarmSoundPlayer.AlarmType.Destruct);
            this.f.Call(PreviewAlarm, "Destruct", false);
            SoundEffectInstance started = sound.LastInstance;
            Assert.Equal(SoundState.Playing, started.State);
            this.f.Call(PreviewAlarm, "Destruct", true);
            Assert.Same(started, sound.LastInstance);
            Assert.Equal(SoundState.Stopped, started.State);
        }

        /// <summary>The stand-in's state: one player per colour; hunters carry 1.5, 2, 0.5 and 1; the map's loot is 8.25.</summary>
        [Fact]
        public void ScoreboardSumsEachColoursPlayersAndLoot()
        {
            this.f.SignIn();
            JObject scores = JObject.Parse((string)this.f.Call(GetPlayerScores));
            Assert.Equal(1.5f, (float)scores["firstColor"]["loot"]);
            Assert.Equal(1, (int)scores["secondColor"]["count"]);
            Assert.Equal(3, (int)scores["fourthColor"]["color"]);
            Assert.Equal(5f, (float)scores["lootOfPlayers"]);
            Assert.Equal(8.25f, (float)scores["lootOnMap"]);
            Assert.Equal(13.25f, (float)scores["totalLoot"]);
        }

        /// <summary>The account stand-in records the request as unpaid; the session still has no paid subscription.</summary>
        [Fact]
        public void PaymentRequestForAPlanIsSentAndNothingBecomesPaid()
        {
            this.f.SignIn();
            JObject answer = JObject.Parse((string)this.f.Call(GetSubscriptionPlan, 2));
            Assert.Equal(JTokenType.Null, answer["error"].Type);
            Assert.Equal(StringTable.Get(-1916531814), (string)answer["message"]);
            Assert.Contains("(unpaid): [\"player\",12.0,\"HPlanAddress0001\",\"2\",\"90\"]", File.ReadAllText(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "AccountServer.log")));
            Assert.Null(this.f.OnUi(() => this.f.Game.ErrorReporter.qw()));
        }

        [Fact]
        public void UnknownOrMalformedPlanIsRefused()
        {
            this.f.SignIn();
            Assert.Equal(Strings.UnknownPlan, (string)JObject.Parse((string)this.f.Call(GetSubscriptionPlan, 99))["error"]);
            Assert.Equal(StringTable.Get(-1916532132), (string)JObject.Parse((string)this.f.Call(GetSubscriptionPlan, "x"))["error"]);
        }

        /// <summary>
        /// The player looks a sound up as a fixed prefix plus the alarm's name; the names it preloads
        /// are hidden texts, so the test loads the one looked up.
        /// </summary>
        private SoundEffect AlarmSound(AlarmSoundPlayer.AlarmType type)
        {
            return this.f.OnUi(() => this.f.Game.GetSound(StringTable.xd(-1916530915) + type));
        }

        private void WaitForNextBlock()
        {
            int height = this.f.OnUi(() => this.f.Status.GameStatus.RoundNumber);
            this.f.Daemon("generate", "1");
            this.f.WaitForBlock(height + 1);
        }

        /// <summary>The settings page's alarm JSON: its keys are the hidden names FromJSON reads.</summary>
        private static string AlarmSettingsJson(bool enemyApproaching, short range)
        {
            JObject settings = new JObject();
            foreach (int id in new[] { -1916505993, -1916506093, -1916506078, -1916506062, -1916505891, -1916505880, -1916505944 })
            {
                settings[StringTable.xd(id)] = true;
            }
            settings[StringTable.xd(-1916506111)] = 10;
            settings[StringTable.xd(-1916505857)] = enemyApproaching;
            settings[StringTable.xd(-1916505978)] = range;
            return settings.ToString(Formatting.None);
        }
    }
}

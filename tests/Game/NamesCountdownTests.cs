using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Threading;
using HuntercoinNetGame.Entity;
using Newtonsoft.Json.Linq;
using Xunit;

namespace Tests.Game
{
    /// <summary>New players, reserved names and their claim, the destruct marker's rule and the countdown time-lapse.</summary>
    [Collection("Game")]
    public class NamesCountdownTests
    {
        private const string NewPlayer = "-1916524928";
        private const string ReservedPlayers = "-1916524909";
        private const string ReserveName = "-1916524875";
        private const string QueueDestruct = "-1916524571";
        private const string Console = "-1916524328";

        private readonly GameFixture f;

        public NamesCountdownTests(GameFixture f)
        {
            this.f = f;
        }

        [Fact]
        public void NewPlayerIsRegisteredAtTheDaemon()
        {
            this.f.SignIn();
            string name = "Newbie" + Environment.TickCount;
            Assert.True(this.f.Call(NewPlayer, 1, name, "", false).IsNull);
            this.AssertNameAtTheNextBlock(name);
        }

        /// <summary>
        /// The reservation keeps the daemon's name_new txid (its confirmations are read from it) and
        /// becomes ready at three; the claim without a name then takes it.
        /// </summary>
        [Fact]
        public void ReservedNameBecomesReadyAtThreeConfirmationsAndIsClaimed()
        {
            this.f.SignIn();
            string name = "Keeper" + Environment.TickCount;
            Assert.True(this.f.Call(ReserveName, name).IsNull);
            Assert.Equal(Strings.WriteAlreadyContains, (string)this.f.Call(ReserveName, name));
            ReservedPlayer reserved = this.f.OnUi(() => this.f.Status.MyTroopsManager.GetReservedPlayers().Single(r => r.Name == name));
            Assert.InRange((int)this.f.Daemon("gettransaction", reserved.NameNewTxId)["confirmations"], 0, 2);
            Assert.Equal(Strings.WriteNotReadyForConsequenceReserve, (string)this.f.Call(NewPlayer, 2, "", "", true));

            this.f.Daemon("generate", "3");
            this.f.WaitFor(() => reserved.IsReady, "three confirmations");
            int mark = this.f.ScriptMark();
            this.f.Call(ReservedPlayers);
            string script = this.f.WaitForScript(mark, "updateReservedPlayersList", name);
            JArray list = JArray.Parse(script.Substring(script.IndexOf('(') + 1).TrimEnd(')'));
            Assert.True((bool)list.Single(r => (string)r["name"] == name)["isReady"]);

            Assert.True(this.f.Call(NewPlayer, 2, "", "", true).IsNull);
            Assert.DoesNotContain(this.f.OnUi(() => this.f.Status.MyTroopsManager.GetReservedPlayers().ToList()), r => r.Name == name);
            this.AssertNameAtTheNextBlock(name);
        }

        [Fact]
        public void NewPlayerWithAnInvalidRewardAddressIsRefused()
        {
            this.f.SignIn();
            Assert.Equal(Strings.InvalidAddress, (string)this.f.Call(NewPlayer, 1, "Nobody", "not-an-address", false));
        }

        [Fact]
        public void DestructMarkerIsQueuedForOwnHuntersOnly()
        {
            this.f.SignIn();
            this.f.Call(QueueDestruct, "Ruby.0");
            Assert.Null(this.f.OnUi(() => this.f.Status.MyTroopsManager.FindHunterUpdate("Ruby.0")));
        }

        /// <summary>
        /// Each block from the one before the current one to it is loaded, shown and saved as a
        /// screenshot; then the run ends. The hidden file pattern holds no counter, so every shot has
        /// the one name and the game waits until the test has taken the last one away.
        /// </summary>
        [Fact]
        public void CountdownReplaysEachBlockWithAScreenshotAndEnds()
        {
            this.f.SignIn();
            string shot = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "ScreenShots", StringTable.Get(-1916509551));
            File.Delete(shot);
            int end = this.f.OnUi(() => this.f.Status.GameStatus.RoundNumber);
            this.f.OnUi(() => this.f.Game.Countdown.Start(end - 1, end, new CountdownComponent.TileAction(this.f.Game, 5, 5), TimeSpan.Zero, true, "lapse"));

            int shots = this.TakeShots(shot, () => !this.f.Game.Countdown.Enabled);
            Assert.Equal(2, shots);
            Assert.Equal(end + 1, this.f.OnUi(() => this.f.Game.Countdown.GetCurrentCount()));
        }

        [Fact]
        public void CountdownAbortsOnTheConsoleCommand()
        {
            this.f.SignIn();
            string shot = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "ScreenShots", StringTable.Get(-1916509551));
            File.Delete(shot);
            int end = this.f.OnUi(() => this.f.Status.GameStatus.RoundNumber);
            this.f.OnUi(() => this.f.Game.Countdown.Start(end - 5, end, new CountdownComponent.TileAction(this.f.Game, 5, 5), TimeSpan.FromHours(1), true, "lapse"));
            Assert.Equal(1, this.TakeShots(shot, () => this.f.Game.Countdown.GetCurrentCount() > end - 5));

            this.f.Call(Console, StringTable.xd(-1916514023) + " false");
            this.f.WaitFor(() => !this.f.Game.Countdown.Enabled, "the aborted countdown");
            Assert.Equal(end - 4, this.f.OnUi(() => this.f.Game.Countdown.GetCurrentCount()));
        }

        [Fact]
        public void CountdownRefusesAReversedRangeABadFileNameAndATileOffTheMap()
        {
            this.f.SignIn();
            CountdownComponent countdown = this.f.Game.Countdown;
            this.f.OnUi(() =>
            {
                CountdownComponent.TileAction tile = new CountdownComponent.TileAction(this.f.Game, 5, 5);
                Assert.Throws<ArgumentException>(() => countdown.Start(10, 9, tile, TimeSpan.Zero, false, null));
                Assert.Throws<ArgumentException>(() => countdown.Start(9, 10, tile, TimeSpan.Zero, true, "a/b"));
                Assert.Throws<ArgumentException>(() => new CountdownComponent.TileAction(this.f.Game, 5000, 5));
                Assert.False(countdown.Enabled);
            });
        }

        /// <summary>
        /// Counts the screenshots the game saves until the end holds, taking each away. It reads the
        /// game without waiting for its thread, which waits while a shot is still there.
        /// </summary>
        private int TakeShots(string shot, Func<bool> end)
        {
            int shots = 0;
            Stopwatch watch = Stopwatch.StartNew();
            while (!end() && watch.Elapsed < GameFixture.Timeout)
            {
                if (File.Exists(shot))
                {
                    Thread.Sleep(200);
                    File.Delete(shot);
                    shots++;
                }
                Thread.Sleep(20);
            }
            // The game saves a shot in the frame after the one that asked for it.
            watch.Restart();
            while (!File.Exists(shot) && watch.ElapsedMilliseconds < 1000)
            {
                Thread.Sleep(20);
            }
            Thread.Sleep(200);
            return shots + (File.Exists(shot) ? 1 : 0);
        }

        /// <summary>The daemon stand-in makes a first update the wallet's name at its next block.</summary>
        private void AssertNameAtTheNextBlock(string name)
        {
            this.f.Daemon("generate", "1");
            Assert.Contains(this.f.Daemon("name_list"), n => (string)n["name"] == name);
        }
    }
}

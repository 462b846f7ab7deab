using System;
using System.IO;
using System.Linq;
using Newtonsoft.Json.Linq;
using Xunit;

namespace Tests.Game
{
    /// <summary>
    /// Console commands: ChatCommandHandler.Execute through the page's bound method, its answer shown
    /// as a chat line. The command words are hidden, so they are named with the same StringTable call.
    /// </summary>
    [Collection("Game")]
    public class ConsoleTests
    {
        private const string StartTask = "-1916524328";

        private readonly GameFixture f;

        public ConsoleTests(GameFixture f)
        {
            this.f = f;
            f.SignIn();
        }

        /// <summary>Types a command into the console and waits for the chat line that answers it.</summary>
        internal static void Run(GameFixture f, string command, Func<string, bool> isAnswer)
        {
            // While a task is still running the console answers with this busy line instead; the
            // command is then sent again until the real answer comes.
            string busy = StringTable.Get(-1916532564);
            string[] lines = null;
            do
            {
                // A new mark on each attempt, so lines from an earlier attempt are not counted.
                int mark = f.ScriptMark();
                f.Call(StartTask, command);
                // Waits for either line, since a busy answer would otherwise only be seen at the
                // timeout.
                f.WaitFor(() => (lines = Lines(f, mark)).Any(m => m == busy || isAnswer(m)), "the answer to " + command);
            }
            while (!lines.Any(isAnswer));
        }

        internal static void Run(GameFixture f, string command, string answer)
        {
            Run(f, command, m => m == answer);
        }

        /// <summary>The messages of the chat lines added since the mark.</summary>
        private static string[] Lines(GameFixture f, int mark)
        {
            // A chat line is added by a script of the form prefix + JSON object + ")". The
            // Substring drops the prefix and the closing bracket, so prefix{"message":"x"}) gives
            // "x".
            string add = StringTable.xd(-1916519110) + "." + StringTable.xd(-1916518974) + "(";
            return f.ScriptsSince(mark).Where(s => s.StartsWith(add)).Select(s => (string)JObject.Parse(s.Substring(add.Length, s.Length - add.Length - 1))["message"]).ToArray();
        }

        [Fact]
        public void HelpListsTheCommandsAndAnUnknownCommandAnswersItsError()
        {
            Run(this.f, StringTable.xd(-1916512132), help => help != null && help.StartsWith(StringTable.xd(-1916512137) + StringTable.xd(-1916530901)) && help.EndsWith(StringTable.xd(-1916514005)));

            Run(this.f, "NoSuchCommand now", StringTable.xd(-1916515660));
        }

        [Fact]
        public void CommandsRunTheirBranches()
        {
            // This command answers with a null message, so the expected answer is null.
            Run(this.f, StringTable.xd(-1916532507) + " false", (string)null);
            Assert.False(this.f.OnUi(() => this.f.Game.DaemonHost.Enabled));
            Run(this.f, StringTable.xd(-1916532507), (string)null);
            Assert.True(this.f.OnUi(() => this.f.Game.DaemonHost.Enabled));

            Run(this.f, StringTable.xd(-1916512602) + " 2", StringTable.xd(-1916514408));
            Assert.True((bool)this.f.Daemon("getinfo")["generate"]);
            Run(this.f, StringTable.xd(-1916512991), StringTable.xd(-1916514738));
            Assert.False((bool)this.f.Daemon("getinfo")["generate"]);

            Run(this.f, StringTable.xd(-1916514163) + " console-state.json", StringTable.xd(-1916514313));
            // The state file is written under StaticData in the base directory.
            Assert.True(JObject.Parse(File.ReadAllText(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "StaticData", "console-state.json"))).Count > 0);

            Run(this.f, StringTable.xd(-1916514134) + " false", StringTable.xd(-1916514977));
            Assert.False(this.f.Status.PendingTrackerManager.IsRunning());
            Run(this.f, StringTable.xd(-1916514134), StringTable.xd(-1916514670));
            Assert.True(this.f.Status.PendingTrackerManager.IsRunning());
        }

        [Fact]
        public void CountdownCommandChecksItsArgumentsAndAborts()
        {
            string countdown = StringTable.xd(-1916514023);
            Run(this.f, countdown, StringTable.xd(-1916515245));
            Run(this.f, countdown + " true 1 999999", StringTable.xd(-1916515135));
            Run(this.f, countdown + " true 1 2 5", StringTable.xd(-1916515166));
            Run(this.f, countdown + " false", StringTable.xd(-1916515694));
        }

        [Fact]
        public void BroadcastingAnUnknownPlayerIsRefused()
        {
            Run(this.f, StringTable.xd(-1916513237) + " Amber;Nobody", StringTable.xd(-1916514615));
        }
    }
}

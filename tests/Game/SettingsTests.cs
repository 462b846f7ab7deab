using System.IO;
using HuntercoinNetGame.Entity;
using Newtonsoft.Json.Linq;
using Xunit;

namespace Tests.Game
{
    /// <summary>The settings file (HuntercoinSettings) through the settings page's bound methods.</summary>
    [Collection("Game")]
    public class SettingsTests
    {
        private const string GetSettings = "-1916524005";
        private const string SaveSettings = "-1916523829";

        private readonly GameFixture f;

        public SettingsTests(GameFixture f)
        {
            this.f = f;
        }

        /// <summary>The page asks for the settings, changes one and saves; the file then loads with it.</summary>
        [Fact]
        public void SettingsPageGetsAndSavesTheSettingsFile()
        {
            JObject settings = this.PageSettings();
            // The page gets the fixture's daemon RPC address, with a trailing slash.
            Assert.Equal("http://127.0.0.1:" + this.f.RpcPort + "/", (string)settings["rpcAddress"]);

            // Appended to whatever is there, so the saved value differs from the one loaded
            // before.
            string arguments = (string)settings["otherCommandLineArgs"] + " -server";
            settings["otherCommandLineArgs"] = arguments;
            settings["fullScreenResolution"] = "1280x1024";
            // A null reply means saved.
            Assert.True(this.f.Call(SaveSettings, settings.ToString()).IsNull);

            // Loaded from the file, not taken from memory, so the check covers what was written.
            HuntercoinSettings loaded = this.f.OnUi(() => HuntercoinSettings.Load(this.f.Game));
            Assert.Equal(arguments, loaded.OtherCommandLineArgs);
            Assert.Equal(this.f.RpcPort, loaded.RPCAddress.Port);
        }

        [Fact]
        public void SaveRefusesAMissingDaemonProgram()
        {
            JObject settings = this.PageSettings();
            settings["daemonPath"] = Path.Combine(Path.GetTempPath(), "no-such-daemon.exe");
            string before = File.ReadAllText(this.f.SettingsFile);

            // A refusal answers with an error text id and leaves the file byte for byte the same.
            Assert.Equal("-1916531196", (string)this.f.Call(SaveSettings, settings.ToString()));
            Assert.Equal(before, File.ReadAllText(this.f.SettingsFile));
            this.f.OnUi(() => this.f.Game.GameSettings.DaemonPath = Path.Combine(System.AppDomain.CurrentDomain.BaseDirectory, "DaemonServer.exe"));
        }

        /// <summary>The settings the page receives after asking for them.</summary>
        private JObject PageSettings()
        {
            // The mark is taken before the call, so only the page's answer to it matches; the
            // settings are the JSON between the first '(' and the closing ')'.
            int mark = this.f.ScriptMark();
            this.f.Call(GetSettings);
            string script = this.f.WaitForScript(mark, "-1916520175.-1916532323(");
            return JObject.Parse(script.Substring(script.IndexOf('(') + 1).TrimEnd(')'));
        }
    }
}

using System.Diagnostics;
using System.Linq;
using System.Threading;
using Awesomium.Core;
using Microsoft.Xna.Framework;
using Newtonsoft.Json.Linq;
using Xunit;

namespace Tests.Game
{
    /// <summary>Own hunters and the wallet, through the page's bound methods, against the daemon stand-in.</summary>
    [Collection("Game")]
    public class HunterWalletTests
    {
        private const string SetTroopPathColor = "-1916524623";
        private const string ShowTroopPath = "-1916524970";
        private const string QueueDestruct = "-1916524571";
        private const string SubmitTroopUpdates = "-1916524935";
        private const string SendCoins = "-1916524021";

        private readonly GameFixture f;

        public HunterWalletTests(GameFixture f)
        {
            this.f = f;
        }

        [Fact]
        public void OwnHunterPathColourAndVisibilityChangeAndASubmittedDestructIsPendingAtTheDaemon()
        {
            this.f.SignIn();
            // The overlay names a hunter's path with this prefix and the hunter's full name.
            string label = this.f.OnUi(() => Strings.PathProperty + this.f.Status.FindHunter("Jade.1").FullName);
            // Each call and its check run in one turn of the game's thread, between two block loads.
            Color? tint = this.f.OnUi(() => this.CallAndFind(label, SetTroopPathColor, "Jade.1", "#FF0000")?.Tint);
            Assert.Equal(Color.Red, tint);
            // A hidden path is not found by its label.
            Assert.Null(this.f.OnUi(() => this.CallAndFind(label, ShowTroopPath, "Jade.1", false)));
            // Shown again, the path keeps the red set before it was hidden.
            Assert.Equal(Color.Red, this.f.OnUi(() => this.CallAndFind(label, ShowTroopPath, "Jade.1", true)?.Tint));

            // The daemon stand-in confirms pending operations at its next block, so the submit follows a fresh one.
            int height = (int)this.f.Daemon("getblockcount");
            Stopwatch watch = Stopwatch.StartNew();
            // The loop also ends at the timeout without failing; the submit then runs anyway.
            while ((int)this.f.Daemon("getblockcount") == height && watch.Elapsed < GameFixture.Timeout)
            {
                Thread.Sleep(50);
            }
            // This only queues; the submit below sends Jade's queued updates in one call.
            this.f.Call(QueueDestruct, "Jade.2");
            // Success is a JSON object whose error is null.
            Assert.Equal("{\"error\":null}", this.f.Call(SubmitTroopUpdates, "Jade", "").ToString());
            JToken pending = this.f.Daemon("name_pending");
            // The pending value is JSON keyed by hunter number; hunter "2" must carry the destruct
            // flag set to true.
            Assert.Contains(pending, p => (string)p["name"] == "Jade" && (string)p["op"] == "name_update"
                && JObject.Parse((string)p["value"])["2"]?[StringTable.GetString(-1916505880)]?.Value<bool>() == true);
        }

        [Fact]
        public void WalletShowsAddressesAndASendLowersTheBalanceAndAddsATransaction()
        {
            this.f.SignIn();
            float before = (float)this.f.Daemon("getbalance");
            // A null reply means the send went through.
            Assert.True(this.f.Call(SendCoins, "HRuby00000000001", "2.5", "").IsNull);

            // The daemon's balance drops at once (to 3 decimals); the game's status follows later,
            // so it is waited for.
            Assert.Equal(before - 2.5f, (float)this.f.Daemon("getbalance"), 3);
            this.f.WaitFor(() => this.f.Status.Balance == before - 2.5f, "the lowered balance");
            this.f.OnUi(() =>
            {
                // Both lists are reloaded explicitly so they reflect the send before the checks.
                this.f.Game.Wallet.LoadMyAddresses();
                this.f.Game.Wallet.LoadTransaction();
            });
            Assert.Contains(this.f.Game.Wallet.MyAddresses, a => a.address == "HWalletMain00001");
            Assert.Contains(this.f.Game.Wallet.MyTransactions, t => t.address == "HRuby00000000001" && t.amount == -2.5f && t.category == "send");
        }

        /// <summary>
        /// Meant to run inside OnUi, so the bound method and the lookup see the same state; null
        /// when no path has the label.
        /// </summary>
        private PathVisualizer CallAndFind(string label, string method, params JSValue[] arguments)
        {
            WebCore.InvokeBoundMethod(method, arguments);
            return this.f.Game.PathOverlay.FindPathNamed(label);
        }
    }
}

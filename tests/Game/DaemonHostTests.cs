using System;
using System.IO;
using System.Linq;
using Newtonsoft.Json.Linq;
using Xunit;

namespace Tests.Game
{
    /// <summary>The daemon host (ClientStates) loading each block's game state from the daemon stand-in.</summary>
    [Collection("Game")]
    public class DaemonHostTests
    {
        private readonly GameFixture f;

        public DaemonHostTests(GameFixture f)
        {
            this.f = f;
        }

        /// <summary>After sign-in every block's state loads, and its hunters, loot and crown are on their cells.</summary>
        [Fact]
        public void EachBlockStateLoadsOntoTheMap()
        {
            this.f.SignIn();
            int height = this.f.OnUi(() => this.f.Status.GameStatus.RoundNumber);
            // Waits one block past the current round, so at least one state load has finished
            // after sign-in before the map is compared with the file.
            this.f.WaitForBlock(height + 1);

            JObject state = (JObject)JObject.Parse(File.ReadAllText(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "state.json")))["state"];
            HuntGrid grid = this.f.OnUi(() => this.f.Game.MapController.GetMap());
            foreach (JProperty player in state["-1916521097"].Children<JProperty>())
            {
                // Only all-digit property names are hunters; the player's other properties are
                // skipped.
                foreach (JProperty hunter in player.Value.Children<JProperty>().Where(p => p.Name.All(char.IsDigit)))
                {
                    short x = (short)hunter.Value["x"], y = (short)hunter.Value["y"];
                    Assert.True(this.f.OnUi(() => grid.GetCell(x, y).Hunters.Any(h => h.Player.Name == player.Name && h.Name == hunter.Name)), player.Name + "." + hunter.Name);
                }
            }
            // Only the first loot entry is compared.
            JToken loot = state["-1916505668"][0];
            Assert.Equal((float)loot["amount"], this.f.OnUi(() => grid.GetCell((short)loot["x"], (short)loot["y"]).LootValue));
            JToken crown = state["-1916505662"];
            // The crown uses capital X and Y keys, unlike hunters and loot.
            Assert.True(this.f.OnUi(() => grid.GetCell((short)crown["X"], (short)crown["Y"]).HasCrown));
        }
    }
}

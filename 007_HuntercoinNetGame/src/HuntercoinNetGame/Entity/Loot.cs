/*
 * Loot at map cell x, y with an amount and a block range, deserialized by Parse from a JToken
 * through its JSON text.
 */
namespace HuntercoinNetGame.Entity
{
    using Newtonsoft.Json;
    using Newtonsoft.Json.Linq;

    public class Loot
    {
        public short x;
        public short y;
        public float amount;
        public int[] blockRange;

        public static Loot Parse(JToken data)
        {
            return JsonConvert.DeserializeObject<Loot>(data.ToString());
        }
    }
}

/*
 * Carries a heart's map cell, filled by Json.NET from a JSON token whose x and y match the fields.
 * Update marks that cell as having a heart.
 */
namespace HuntercoinNetGame.Entity
{
    using Newtonsoft.Json;
    using Newtonsoft.Json.Linq;

    public class Heart
    {
        public short x;
        public short y;

        public Heart()
        {
        }

        public static Heart Parse(JToken data)
        {
            return JsonConvert.DeserializeObject<Heart>(data.ToString());
        }
    }
}

/*
 * A name entry (name, value, address, and dead and transferred flags) that Parse deserializes from
 * a JToken through its JSON text.
 */
namespace HuntercoinNetGame.Entity
{
    using Newtonsoft.Json;
    using Newtonsoft.Json.Linq;

    public class Name
    {
        public string name;
        public string value;
        public string address;
        public bool dead;
        public bool transferred;

        public static Name Parse(JToken data)
        {
            return JsonConvert.DeserializeObject<Name>(data.ToString());
        }
    }
}

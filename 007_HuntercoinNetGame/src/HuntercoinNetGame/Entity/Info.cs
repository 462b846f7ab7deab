/*
 * Holds a daemon status reply as public fields. Parse turns the JToken back into JSON text and
 * lets Json.NET map members by name; with its default settings, unknown members are ignored and
 * missing ones keep default values.
 */
namespace HuntercoinNetGame.Entity
{
    using Newtonsoft.Json;
    using Newtonsoft.Json.Linq;

    public class Info
    {
        public int version;
        public double balance;
        public long blocks;
        public int timeoffset;
        public int connections;
        public string proxy;
        public bool generate;
        public int genproclimit;
        public string algo;
        public float difficulty;
        public double difficulty_sha256d;
        public double difficulty_scrypt;
        public float hashespersec;
        public bool testnet;
        public long keypoololdest;
        public int keypoolsize;
        public float paytxfee;
        public float mininput;
        public int unlocked_until;
        public string errors;

        public static Info Parse(JToken data)
        {
            return JsonConvert.DeserializeObject<Info>(data.ToString());
        }
    }
}

/*
 * A wallet transaction whose properties Parse fills from a JToken through its JSON text, matched
 * by property name.
 */
namespace HuntercoinNetGame.Entity
{
    using Newtonsoft.Json;
    using Newtonsoft.Json.Linq;
    using System;

    public class Transaction
    {
        public Transaction()
        {
        }

        public static Transaction Parse(JToken data)
        {
            return JsonConvert.DeserializeObject<Transaction>(data.ToString());
        }

        public override string ToString()
        {
            // time is read as seconds, turned into a DateTime through
            // TimeSpanExtensions.ToDateTime and shown in local time. A null tags array prints as
            // an empty list instead of failing the join.
            return string.Format(StringTable.xd(-1916506928), new object[] { this.confirmations, TimeSpanExtensions.ToDateTime(TimeSpan.FromSeconds(this.time)).ToLocalTime(), this.address, this.category, this.txid, string.Join(", ", this.tags ?? new string[0]) });
        }

        public string account { get; set; }

        public string address { get; set; }

        public string category { get; set; }

        public float amount { get; set; }

        public int confirmations { get; set; }

        public string blockhash { get; set; }

        public int blockindex { get; set; }

        public int blocktime { get; set; }

        public string txid { get; set; }

        public int time { get; set; }

        public int timereceived { get; set; }

        public string[] tags { get; set; }
    }
}

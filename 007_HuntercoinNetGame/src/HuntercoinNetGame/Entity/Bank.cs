/*
 * Bank position and life are kept as short fields, which Json.NET fills from a token's JSON text.
 */
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace HuntercoinNetGame.Entity
{
	public class Bank
	{
        public short x;
        public short y;
        public short life;

		public Bank() { }

		static public Bank Parse(JToken data)
		{
			return Newtonsoft.Json.JsonConvert.DeserializeObject<Bank>(data.ToString());
		}
	}
}

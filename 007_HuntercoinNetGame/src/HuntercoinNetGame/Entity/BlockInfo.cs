/*
 * Block header data that Json.NET deserializes from a raw JSON string, with properties named after
 * the JSON keys.
 */
using Newtonsoft.Json;

namespace HuntercoinNetGame.Entity
{
	public class BlockInfo
	{
		public BlockInfo() { }

		public string hash { get; set; }
		public int version { get; set; }
		public int algo { get; set; }
		public string pow_hash { get; set; }
		public string previousblockhash { get; set; }
		public string merkleroot { get; set; }
		public int time { get; set; }
		/// <summary>
		/// bits is a long, unlike the other integer fields, so values beyond the int range still
		/// deserialize.
		/// </summary>
		public long bits { get; set; }
		public int nonce { get; set; }
		public int n_tx { get; set; }
		public int size { get; set; }
		public int height { get; set; }
		public string chainwork { get; set; }
		public int n_gametx { get; set; }
		public string game_merkleroot { get; set; }

		static public BlockInfo Parse(string data)
		{
			return JsonConvert.DeserializeObject<BlockInfo>(data);
		}
	}
}

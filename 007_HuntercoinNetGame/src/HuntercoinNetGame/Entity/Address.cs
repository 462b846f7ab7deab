/*
 * Holds one address record that Json.NET deserializes from a token's text, matching properties to
 * JSON keys by name. ToString shows only the address and label.
 */
using Newtonsoft.Json.Linq;

namespace HuntercoinNetGame.Entity
{
	public class Address
	{
		public Address() { }

		public string address { get; set; }
		public string account { get; set; }
		public string label { get; set; }
		public float amount { get; set; }
		public int confirmations { get; set; }

        static public Address Parse(JToken data)
        {
            return Newtonsoft.Json.JsonConvert.DeserializeObject<Address>(data.ToString());
        }

		public override string ToString()
		{
			return string.Format("Address: {0}, label: {1}", address, label);
		}
	}
}

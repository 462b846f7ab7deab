/*
 * Holds the crown holder's name, index and cell, filled by Json.NET from a JSON token by field
 * name. FullName joins the name and index with a StringTable.xd format and is null when either is
 * empty, which leaves no crown holder.
 */
namespace HuntercoinNetGame.Entity
{
    using Newtonsoft.Json;
    using Newtonsoft.Json.Linq;

    public class Crown
    {
        public string HolderName;
        public string holderIndex;
        public short X;
        public short Y;

        public Crown()
        {
        }

        public string FullName
        {
            get
            {
                if (!string.IsNullOrEmpty(HolderName) && !string.IsNullOrEmpty(holderIndex))
                {
                    return string.Format(StringTable.xd(-1916505766), HolderName, holderIndex);
                }
                return null;
            }
        }

        public static Crown Parse(JToken data)
        {
            return JsonConvert.DeserializeObject<Crown>(data.ToString());
        }
    }
}

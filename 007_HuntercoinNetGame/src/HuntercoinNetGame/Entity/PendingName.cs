/*
 * Wraps one pending name operation received as JSON. Parse deserializes it and records the block
 * height it was seen at. For name_update operations it also splits the JSON text in value into one
 * PendingNameUpdate per top-level property.
 */
namespace HuntercoinNetGame.Entity
{
    using Newtonsoft.Json;
    using Newtonsoft.Json.Linq;
    using System;
    using System.Collections.Generic;

    public class PendingName
    {
        /// <summary>
        /// Json.NET runs this constructor during Parse, so InstanceDate marks when the object was
        /// parsed and the update list starts empty.
        /// </summary>
        public PendingName()
        {
            this.InstanceDate = DateTime.Now;
            this.PendingNameUpdates = new List<PendingNameUpdate>();
        }

        public static PendingName Parse(JToken data, int currentBlockHeight)
        {
            PendingNameUpdate pendingNameUpdate;
            PendingName pendingName = JsonConvert.DeserializeObject<PendingName>(data.ToString());
            if (pendingName != null)
            {
                // CurrentBlockHeight has a private setter, so Parse is the only place that fills
                // it.
                pendingName.CurrentBlockHeight = currentBlockHeight;
            }
            string op = pendingName.op;
            // Any other operation keeps an empty PendingNameUpdates list.
            if ((op != null) && (op == "name_update"))
            {
                // value must hold a JSON object; this parse sits outside the try, so malformed
                // text throws without the per-property logging.
                JObject valueObject = JObject.Parse(pendingName.value);
                foreach (JProperty property in valueObject.Properties())
                {
                    try
                    {
                        pendingNameUpdate = PendingNameUpdate.Create(pendingName, property);
                        // A property for which Create returns null is skipped.
                        if (pendingNameUpdate != null)
                        {
                            pendingName.PendingNameUpdates.Add(pendingNameUpdate);
                        }
                    }
                    catch (Exception exception)
                    {
                        MainGame.Log.Error(StringTable.xd(-1916506799), exception);
                        MainGame.Log.Error(StringTable.xd(-1916506874), property.Name, property.ToString());
                        // Logs the failing property's name and text, then rethrows, so one bad
                        // property aborts the whole Parse.
                        throw;
                    }
                }
            }
            return pendingName;
        }

        public string name { get; set; }

        public string txid { get; set; }

        public string op { get; set; }

        public string value { get; set; }

        public bool ismine { get; set; }

        public List<PendingNameUpdate> PendingNameUpdates { get; set; }

        public DateTime InstanceDate { get; private set; }

        /// <summary>
        /// InstanceDate is set to Now on creation; the pending name stays valid for five minutes.
        /// </summary>
        public bool IsValid
        {
            get
            {
                return (this.InstanceDate.AddMinutes(5.0) >= DateTime.Now);
            }
        }

        public int CurrentBlockHeight { get; private set; }
    }
}

using System;
using System.Collections.Generic;

namespace HuntercoinME.ClientServer.RemoteDebugger.Arguments
{
    /// <summary>
    /// A behaviour assigned to a hunter and the configuration it runs with.
    /// </summary>
    [Serializable]
    public class BehaviourInfo
    {
        public string BehaviourName { get; set; }

        public Guid ConfigurationId { get; set; }

        public string ConfigurationName { get; set; }

        public bool IsActive { get; set; }

        public Dictionary<string, string> Properties { get; set; }
    }
}

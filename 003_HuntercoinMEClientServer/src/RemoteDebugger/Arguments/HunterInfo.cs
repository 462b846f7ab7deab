using System;
using System.Collections.Generic;

namespace HuntercoinME.ClientServer.RemoteDebugger.Arguments
{
    /// <summary>
    /// One of the user's hunters with the behaviours assigned to it.
    /// </summary>
    [Serializable]
    public class HunterInfo
    {
        public string Name { get; set; }

        public List<BehaviourInfo> Behaviours { get; set; }
    }
}

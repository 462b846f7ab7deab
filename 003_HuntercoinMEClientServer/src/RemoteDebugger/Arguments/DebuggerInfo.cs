using System;

namespace HuntercoinME.ClientServer.RemoteDebugger.Arguments
{
    /// <summary>
    /// Where the debugged program runs from and its version.
    /// </summary>
    [Serializable]
    public class DebuggerInfo
    {
        public string ApplicationPath { get; set; }

        public string ApplicationVersion { get; set; }
    }
}

using HuntercoinME.ClientServer.RemoteDebugger.Arguments;

namespace HuntercoinME.ClientServer.RemoteDebugger.Contracts
{
    /// <summary>
    /// The remote debugger service hosted by the game, called by debugger clients.
    /// </summary>
    public interface IRemoteDebuggerService
    {
        HunterInfo GetHunterInfo(string hunterName);

        DebuggerInfo GetDebuggerInfo();
    }
}

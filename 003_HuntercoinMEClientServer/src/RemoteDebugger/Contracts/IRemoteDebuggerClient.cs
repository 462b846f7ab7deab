using HuntercoinME.ClientServer.RemoteDebugger.Arguments;

namespace HuntercoinME.ClientServer.RemoteDebugger.Contracts
{
    /// <summary>
    /// A remote debugger client, called back by the service with each log message.
    /// </summary>
    public interface IRemoteDebuggerClient
    {
        void SendLogMessage(LogMessage message);
    }
}

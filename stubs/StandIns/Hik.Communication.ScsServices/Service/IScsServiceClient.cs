// Stands in for the SCS library's Hik.Communication.ScsServices.Service.IScsServiceClient.
using System;

namespace Hik.Communication.ScsServices.Service
{
    /// <summary>
    /// The server's view of one connected client.
    /// </summary>
    public interface IScsServiceClient
    {
        /// <summary>
        /// Raised once the connection closes; the sender is this client.
        /// </summary>
        event EventHandler Disconnected;

        long ClientId { get; }

        /// <summary>
        /// A proxy calling the client object that the remote side gave when it connected.
        /// </summary>
        T GetClientProxy<T>()
            where T : class;
    }
}

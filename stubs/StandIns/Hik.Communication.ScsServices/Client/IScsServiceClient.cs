// Stands in for the SCS library's Hik.Communication.ScsServices.Client.IScsServiceClient<T>.
using Hik.Communication.Scs.Client;

namespace Hik.Communication.ScsServices.Client
{
    /// <summary>
    /// A client of a remote service of interface T.
    /// </summary>
    public interface IScsServiceClient<out T> : IConnectableClient
        where T : class
    {
        /// <summary>
        /// Calls the service; each call waits for the reply and throws while not connected.
        /// </summary>
        T ServiceProxy { get; }
    }
}

// Stands in for the SCS library's Hik.Communication.ScsServices.Service.IScsServiceApplication
// and ServiceClientEventArgs.
using System;

namespace Hik.Communication.ScsServices.Service
{
    /// <summary>
    /// A server hosting services for the clients that connect to it.
    /// </summary>
    public interface IScsServiceApplication
    {
        /// <summary>
        /// Raised for each client that connects, before any of its calls is served.
        /// </summary>
        event EventHandler<ServiceClientEventArgs> ClientConnected;

        /// <summary>
        /// Starts listening; a port in use throws SocketException.
        /// </summary>
        void Start();

        void Stop();

        void AddService<TServiceInterface, TServiceClass>(TServiceClass service)
            where TServiceClass : ScsService, TServiceInterface
            where TServiceInterface : class;

        bool RemoveService<TServiceInterface>()
            where TServiceInterface : class;
    }

    public class ServiceClientEventArgs : EventArgs
    {
        public ServiceClientEventArgs(IScsServiceClient client)
        {
            this.Client = client;
        }

        public IScsServiceClient Client { get; private set; }
    }
}

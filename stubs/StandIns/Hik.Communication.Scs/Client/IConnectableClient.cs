// Stands in for the SCS library's Hik.Communication.Scs.Client.IConnectableClient.
using System;
using Hik.Communication.Scs.Communication;

namespace Hik.Communication.Scs.Client
{
    /// <summary>
    /// A client that connects to a server and tells when it is connected or disconnected.
    /// </summary>
    public interface IConnectableClient
    {
        event EventHandler Connected;

        event EventHandler Disconnected;

        CommunicationStates CommunicationState { get; }

        /// <summary>
        /// Connects, blocking until connected; throws when the server cannot be reached.
        /// </summary>
        void Connect();

        void Disconnect();
    }
}

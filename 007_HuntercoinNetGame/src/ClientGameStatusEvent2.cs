using HuntercoinNetGame.Entity;
using Mithril.Core.EventAggregator;

/// <summary>
/// Event whose payload is the client game status.
/// </summary>
public sealed class ClientGameStatusEvent2 : EventBase<ClientGameStatus>
{
    public ClientGameStatusEvent2(ClientGameStatus clientStatus)
        : base(clientStatus)
    { }
}

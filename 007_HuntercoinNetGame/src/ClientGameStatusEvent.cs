#region

using HuntercoinNetGame.Entity;
using Mithril.Core.EventAggregator;

#endregion

/// <summary>
/// Event carrying a ClientGameStatus snapshot through the Mithril event aggregator.
/// </summary>
public sealed class ClientGameStatusEvent : EventBase<ClientGameStatus>
{
    public ClientGameStatusEvent(ClientGameStatus model)
        : base(model)
    {
    }
}

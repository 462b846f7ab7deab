/*
 * Event with a ClientGameStatus as its source and no other payload.
 */
using HuntercoinNetGame.Entity;
using Mithril.Core.EventAggregator;

public sealed class StatusUpdateFinishedEvent : EventBase<ClientGameStatus>
{
    public StatusUpdateFinishedEvent(ClientGameStatus clientStatus)
        : base(clientStatus)
    { }
}

/*
 * Carries a ClientGameStatus snapshot as the payload of an aggregator event.
 */
#region

using HuntercoinNetGame.Entity;
using Mithril.Core.EventAggregator;

#endregion

public sealed class SnapshotLoadedEvent : EventBase<ClientGameStatus>
{
    public SnapshotLoadedEvent(ClientGameStatus model)
        : base(model)
    {
    }
}

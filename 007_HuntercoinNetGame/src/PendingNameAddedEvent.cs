using HuntercoinNetGame.Entity;
using Mithril.Core.EventAggregator;

/// <summary>
/// Published by the pending-name syncer for each pending name it sees for the first time.
/// </summary>
public sealed class PendingNameAddedEvent : EventBase<PendingNameSyncer>
{
    private readonly PendingName pendingName;

    public PendingNameAddedEvent(PendingNameSyncer syncer, PendingName pendingName) : base(syncer)
    {
        this.pendingName = pendingName;
    }

    public PendingName GetPendingName()
    {
        return this.pendingName;
    }
}

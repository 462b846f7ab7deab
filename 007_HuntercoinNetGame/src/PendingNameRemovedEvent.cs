/*
 * Event raised with a PendingNameSyncer as its source. It carries the removed PendingName, which
 * is set once in the constructor and read back through GetPendingName.
 */
using HuntercoinNetGame.Entity;
using Mithril.Core.EventAggregator;

public sealed class PendingNameRemovedEvent : EventBase<PendingNameSyncer>
{
    private PendingName _PendingName;

    public PendingNameRemovedEvent(PendingNameSyncer syncer, PendingName pending)
        : base(syncer)
    {
        this._setPending(pending);
    }

    public PendingName GetPendingName()
    {
        return this._PendingName;
    }
    private void _setPending(PendingName pending)
    {
        this._PendingName = pending;
    }
}

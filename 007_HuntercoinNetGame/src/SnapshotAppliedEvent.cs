using HuntercoinNetGame.Entity;
using Mithril.Core.EventAggregator;

/// <summary>
/// Published by the client game status after each rebuild from a new snapshot.
/// </summary>
public sealed class SnapshotAppliedEvent : EventBase<ClientGameStatus>
{
    public SnapshotAppliedEvent(ClientGameStatus status) : base(status)
    {
    }
}

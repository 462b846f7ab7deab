using HuntercoinNetGame.Entity;
using Mithril.Core.EventAggregator;

/// <summary>
/// Published by TargetedHunterTracker when a hunter stops being a target.
/// </summary>
public sealed class TargetedHunterRemovedEvent : EventBase<TargetedHunterTracker>
{
    private TargetedHunter removedHunter;

    public TargetedHunterRemovedEvent(TargetedHunterTracker tracker, TargetedHunter removedHunter)
        : base(tracker)
    {
        this.removedHunter = removedHunter;
    }

    public TargetedHunter GetRemovedHunter()
    {
        return removedHunter;
    }
}

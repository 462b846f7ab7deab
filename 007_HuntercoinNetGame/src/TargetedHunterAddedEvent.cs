/*
 * Event whose source is a TargetedHunterTracker and whose payload is the added TargetedHunter. The
 * payload is stored once by the constructor through a private setter and exposed read-only.
 */
using HuntercoinNetGame.Entity;
using Mithril.Core.EventAggregator;

public sealed class TargetedHunterAddedEvent : EventBase<TargetedHunterTracker>
{
    private TargetedHunter _TargetedHunter;

    public TargetedHunterAddedEvent(TargetedHunterTracker tracker, TargetedHunter HunterDetail)
        : base(tracker)
    {
        this._setTargetedHunter(HunterDetail);
    }

    public TargetedHunter GetTargetedHunter()
    {
        return this._TargetedHunter;
    }
    private void _setTargetedHunter(TargetedHunter HunterDetail)
    {
        this._TargetedHunter = HunterDetail;
    }
}

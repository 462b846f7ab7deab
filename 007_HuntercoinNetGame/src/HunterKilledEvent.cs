using Mithril.Core.EventAggregator;
using HuntercoinNetGame.Entity;

/// <summary>
/// Published by a HunterCoordinator for each of the user's hunters that is gone from the new
/// snapshot; the hunter is set only in the constructor.
/// </summary>
public sealed class HunterKilledEvent : EventBase<HunterCoordinator>
{
    UserHunter who;
    public HunterKilledEvent(HunterCoordinator coordinator, UserHunter hunter)
        : base(coordinator)
    {
        this.SetHunter(hunter);
    }

    public UserHunter GetHunter()
    {
        return this.who;
    }

    void SetHunter(UserHunter value)
    {
        this.who = value;
    }
}

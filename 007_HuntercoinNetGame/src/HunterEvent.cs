using Mithril.Core.EventAggregator;
using HuntercoinNetGame.Entity;

/// <summary>
/// Carries the UserHunter it concerns to a HunterCoordinator; the hunter is set only in the
/// constructor.
/// </summary>
public sealed class HunterEvent : EventBase<HunterCoordinator>
{
    UserHunter who;
    public HunterEvent(HunterCoordinator subscriber, UserHunter p_who)
        : base(subscriber)
    {
        this.SetHunter(p_who);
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

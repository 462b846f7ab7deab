using HuntercoinNetGame.Entity;
using Mithril.Core.EventAggregator;

/// <summary>
/// Carries the changed hunter and a flag. Both are set once in the constructor and have no public
/// setter.
/// </summary>
public sealed class HunterChangedEvent : EventBase<HunterCoordinator>
{
    private UserHunter hunter;

    private bool flag;

    public HunterChangedEvent(HunterCoordinator coordinator, UserHunter hunter, bool flag)
        : base(coordinator)
    {
        SetHunter(hunter);
        SetFlag(flag);
    }

    public UserHunter GetHunter()
    {
        return hunter;
    }

    private void SetHunter(UserHunter value)
    {
        hunter = value;
    }

    public bool GetFlag()
    {
        return flag;
    }

    private void SetFlag(bool value)
    {
        flag = value;
    }
}

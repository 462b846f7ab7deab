using HuntercoinNetGame.Entity;
using Mithril.Core.EventAggregator;

/// <summary>
/// Carries the selected hunter (null when none) and whether the selection changed. Both are set
/// once in the constructor and have no public setter.
/// </summary>
public sealed class HunterSelectedEvent : EventBase<HunterCoordinator>
{
    private UserHunter hunter;

    private bool changed;

    public HunterSelectedEvent(HunterCoordinator coordinator, UserHunter hunter, bool changed)
        : base(coordinator)
    {
        SetHunter(hunter);
        SetChanged(changed);
    }

    public UserHunter GetHunter()
    {
        return hunter;
    }

    private void SetHunter(UserHunter value)
    {
        hunter = value;
    }

    public bool IsChanged()
    {
        return changed;
    }

    private void SetChanged(bool value)
    {
        changed = value;
    }
}

using HuntercoinNetGame.Entity;
using Mithril.Core.EventAggregator;

/// <summary>
/// Published for each of the user's players that is gone from the new snapshot.
/// </summary>
public sealed class PlayerKilledEvent : EventBase<HunterCoordinator>
{
    private readonly UserPlayer player;

    public PlayerKilledEvent(HunterCoordinator coordinator, UserPlayer player) : base(coordinator)
    {
        this.player = player;
    }

    public UserPlayer GetPlayer()
    {
        return this.player;
    }
}

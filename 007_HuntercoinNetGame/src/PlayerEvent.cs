using HuntercoinNetGame.Entity;
using Mithril.Core.EventAggregator;

public sealed class PlayerEvent : EventBase<HunterCoordinator> {
    private UserPlayer _player;

    /// <summary>
    /// The player is set once here; the setter is private and called nowhere else in this class.
    /// </summary>
    public PlayerEvent(HunterCoordinator sender, UserPlayer player) : base(sender) {
        SetPlayer(player);
    }

    public UserPlayer GetPlayer() {
        return _player;
    }

    private void SetPlayer(UserPlayer p) {
        _player = p;
    }
}

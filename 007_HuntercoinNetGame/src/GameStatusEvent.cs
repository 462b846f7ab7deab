using Mithril.Core.EventAggregator;
using HuntercoinNetGame.Entity;

/// <summary>
/// Carries only the ClientGameStatus as its source and adds nothing to EventBase.
/// </summary>
public sealed class GameStatusEvent : EventBase<ClientGameStatus> {
	public GameStatusEvent(ClientGameStatus status) : base(status) {
	}
}

using HuntercoinNetGame.Entity;
using Mithril.Core.EventAggregator;

#region EventAggregator
/// <summary>
/// Event payload whose setters are private, so its values are fixed once it is constructed.
/// </summary>
public sealed class HunterPendingEvent : EventBase<ClientGameStatus> {
	private PendingNameUpdate session;
	private Hunter currentPlayer;
	public HunterPendingEvent(ClientGameStatus status, PendingNameUpdate session, Hunter currentPlayer) : base(status) {
		SetSession(session);
		SetHunter(currentPlayer);
	}

	public PendingNameUpdate GetSession()
	{
		return session;
	}

	private void SetSession(PendingNameUpdate value)
	{
		session = value;
	}

	public Hunter GetHunter()
	{
		return currentPlayer;
	}

	private void SetHunter(Hunter value)
	{
		currentPlayer = value;
	}
}
#endregion

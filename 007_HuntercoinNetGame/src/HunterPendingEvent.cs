using HuntercoinNetGame.Entity;
using Mithril.Core.EventAggregator;

#region EventAggregator
/// <summary>
/// Event payload whose setters are private, so its values are fixed once it is constructed.
/// </summary>
public sealed class HunterPendingEvent : EventBase<ClientGameStatus> {
	private PendingNameUpdate pendingUpdate;
	private Hunter hunter;
	public HunterPendingEvent(ClientGameStatus status, PendingNameUpdate pendingUpdate, Hunter hunter) : base(status) {
		SetPendingUpdate(pendingUpdate);
		SetHunter(hunter);
	}

	public PendingNameUpdate GetPendingUpdate()
	{
		return pendingUpdate;
	}

	private void SetPendingUpdate(PendingNameUpdate value)
	{
		pendingUpdate = value;
	}

	public Hunter GetHunter()
	{
		return hunter;
	}

	private void SetHunter(Hunter value)
	{
		hunter = value;
	}
}
#endregion

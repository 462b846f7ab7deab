/*
 * Event carrying a PendingName together with its ClientGameStatus source. The name is set once in
 * the constructor and read back through GetPendingName.
 */
using Mithril.Core.EventAggregator;
using HuntercoinNetGame.Entity;

public sealed class PendingNameClearedEvent : EventBase<ClientGameStatus>
{
	private PendingName _pending_name;
	public PendingNameClearedEvent(ClientGameStatus source, PendingName pending_name) : base(source)
	{
		this.set_pending_name(pending_name);
	}
	public PendingName GetPendingName()
	{
		return _pending_name;
	}
	private void set_pending_name(PendingName pending_name)
	{
		_pending_name = pending_name;
	}
}

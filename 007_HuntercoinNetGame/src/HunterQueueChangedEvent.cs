using Mithril.Core.EventAggregator;
using HuntercoinNetGame.Entity;

/// <summary>
/// Event that carries a single user hunter, raised with a HunterCoordinator as source.
/// </summary>
public sealed class HunterQueueChangedEvent : EventBase<HunterCoordinator>
{
	private UserHunter _hunter;
	public HunterQueueChangedEvent(HunterCoordinator source, UserHunter hunter) : base(source)
	{
		this.set_hunter(hunter);
	}
	public UserHunter GetUserHunter()
	{
		return _hunter;
	}
	private void set_hunter(UserHunter hunter)
	{
		_hunter = hunter;
	}
}

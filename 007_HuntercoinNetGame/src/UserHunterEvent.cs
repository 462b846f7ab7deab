using Mithril.Core.EventAggregator;
using HuntercoinNetGame.Entity;

/// <summary>
/// Event that carries a single user hunter, raised with a HunterCoordinator as source.
/// </summary>
public sealed class UserHunterEvent : EventBase<HunterCoordinator>
{
	private UserHunter _new_hunter;
	public UserHunterEvent(HunterCoordinator source, UserHunter new_hunter) : base(source)
	{
		this.set_new_hunter(new_hunter);
	}
	public UserHunter GetUserHunter()
	{
		return _new_hunter;
	}
	private void set_new_hunter(UserHunter new_hunter)
	{
		_new_hunter = new_hunter;
	}
}

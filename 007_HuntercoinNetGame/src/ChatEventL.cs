using HuntercoinNetGame.Entity;
using Mithril.Core.EventAggregator;

/// <summary>
/// Event payload that cannot be changed after it is constructed.
/// </summary>
public sealed class ChatEventL : EventBase<HunterManager> {
	private UserHunter hunter;
	private bool active;
	public ChatEventL(HunterManager value, UserHunter hunter, bool active) : base(value) {
		SetUserHunter(hunter);
		SetActive(active);
	}

	public UserHunter GetUserHunter()
	{
		return hunter;
	}

	private void SetUserHunter(UserHunter value)
	{
		hunter = value;
	}

	public bool IsActive()
	{
		return active;
	}

	private void SetActive(bool value)
	{
		active = value;
	}
}

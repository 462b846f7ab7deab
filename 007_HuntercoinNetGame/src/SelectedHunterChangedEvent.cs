using HuntercoinNetGame.Entity;
using Mithril.Core.EventAggregator;

/// <summary>
/// Event payload that cannot be changed after it is constructed.
/// </summary>
public sealed class SelectedHunterChangedEvent : EventBase<HunterManager> {
	private UserHunter hunter;
	private bool changed;
	/// <summary>
	/// The manager goes to the base as sender; hunter and the changed flag are set once here, their
	/// setters being private, so the payload keeps these values.
	/// </summary>
	public SelectedHunterChangedEvent(HunterManager value, UserHunter hunter, bool changed) : base(value) {
		SetUserHunter(hunter);
		SetChanged(changed);
	}

	public UserHunter GetUserHunter()
	{
		return hunter;
	}

	private void SetUserHunter(UserHunter value)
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

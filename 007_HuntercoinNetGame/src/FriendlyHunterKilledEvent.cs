using Mithril.Core.EventAggregator;

/// <summary>
/// Published by the hunter manager for each hunter of a friendly player that is gone from the new
/// snapshot, with a name, the hunter's full name and its tile position.
/// </summary>
public sealed class FriendlyHunterKilledEvent : EventBase<HunterManager>
{
	private string name;

	private string hunterName;

	private short x;

	private short y;

	/// <summary>
	/// The setters are private, so values are fixed after construction.
	/// </summary>
	public FriendlyHunterKilledEvent(HunterManager manager, string name, string hunterName, short tileX, short tileY)
		: base(manager)
	{
		SetName(name);
		SetHunterName(hunterName);
		SetX(tileX);
		SetY(tileY);
	}

	public string GetName()
	{
		return name;
	}

	private void SetName(string value)
	{
		name = value;
	}

	public string GetHunterName()
	{
		return hunterName;
	}

	private void SetHunterName(string value)
	{
		hunterName = value;
	}

	public short GetX()
	{
		return x;
	}

	private void SetX(short value)
	{
		x = value;
	}

	public short GetY()
	{
		return y;
	}

	private void SetY(short value)
	{
		y = value;
	}
}

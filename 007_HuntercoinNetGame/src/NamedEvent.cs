using Mithril.Core.EventAggregator;

/// <summary>
/// Event carrying the activating hunter plus a name, a message and a tile position.
/// </summary>
public sealed class NamedEvent : EventBase<HunterManager>
{
	private string name;

	private string message;

	private short x;

	private short y;

	/// <summary>
	/// abilityName becomes the name and specialTileName the message; setters are private, so values
	/// are fixed after construction.
	/// </summary>
	public NamedEvent(HunterManager lastActivatorHunter, string abilityName, string specialTileName, short tileX, short tileY)
		: base(lastActivatorHunter)
	{
		SetName(abilityName);
		SetMessage(specialTileName);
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

	public string GetMessage()
	{
		return message;
	}

	private void SetMessage(string value)
	{
		message = value;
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

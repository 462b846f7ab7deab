using Mithril.Core.EventAggregator;

/// <summary>
/// Published by the behaviour service to send a chat message as a hunter: its name and the text.
/// </summary>
public sealed class HunterChatMessageEvent : EventBase<GameBehaviourService>
{
	private string hunterName;

    private string message;

	/// <summary>
	/// Both strings are stored as given, null included, and cannot change after construction
	/// because the setters are private.
	/// </summary>
	public HunterChatMessageEvent(GameBehaviourService service, string hunterName, string message)
        :base(service)
    {
        SetHunterName(hunterName);
        SetMessage(message);
    }

	public string GetHunterName()
    {
        return hunterName;
    }

	private void SetHunterName(string hunterName)
    {
        this.hunterName = hunterName;
    }

	public string GetMessage()
    {
        return this.message;
    }

	private void SetMessage(string message)
    {
        this.message = message;
    }
}

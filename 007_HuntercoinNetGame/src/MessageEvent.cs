using Mithril.Core.EventAggregator;

/// <summary>
/// Carries one text message to a PlayerSession; the message is set only in the constructor.
/// </summary>
public sealed class MessageEvent : EventBase<PlayerSession>
{
    string message;
    public MessageEvent(PlayerSession subscriber, string p_message)
        : base(subscriber)
    {
        this.SetMessage(p_message);
    }

    public string GetMessage()
    {
        return this.message;
    }

    void SetMessage(string value)
    {
        this.message = value;
    }
}

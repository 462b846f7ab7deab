using Mithril.Core.EventAggregator;

public sealed class NumberedMessageEvent : EventBase<PlayerSession>
{
    private int _number;
    private string _text;

    /// <summary>
    /// Event pairing a number with a text message, with the player session as its payload.
    /// </summary>
    public NumberedMessageEvent(PlayerSession session, int number, string text)
        : base(session)
    {
        this._setNumber(number);
        this._setText(text);
    }

    public int GetNumber()
    {
        return this._number;
    }
    private void _setNumber(int value)
    {
        this._number = value;
    }

    public string GetText()
    {
        return this._text;
    }
    private void _setText(string value)
    {
        this._text = value;
    }
}

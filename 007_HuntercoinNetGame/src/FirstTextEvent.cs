#region using directives

using Mithril.Core.EventAggregator;

#endregion using directives

/// <summary>
/// Event carrying two lines of text with a priority and a level, published with the hunter manager
/// as its payload.
/// </summary>
public sealed class FirstTextEvent : EventBase<HunterManager>
{
    /// <summary>
    /// Every value is set once here. The setters are private, so the event can't be changed after
    /// it is built.
    /// </summary>
    public FirstTextEvent(HunterManager manager, string firstText, string secondText, short priority, short level)
        : base(manager)
    {
        this._setFirstText(firstText);
        this._setSecondText(secondText);
        this._setPriority(priority);
        this._setLevel(level);
    }

    #region != fields

    private string _firstText;
    private string _secondText;
    private short _priority;
    private short _level;

    #endregion != fields

    #region != methods

    public string GetFirstText()
    {
        return this._firstText;
    }
    private void _setFirstText(string value)
    {
        this._firstText = value;
    }

    public string GetSecondText()
    {
        return this._secondText;
    }
    private void _setSecondText(string value)
    {
        this._secondText = value;
    }

    public short GetPriority()
    {
        return this._priority;
    }
    private void _setPriority(short value)
    {
        this._priority = value;
    }

    public short GetLevel()
    {
        return this._level;
    }
    private void _setLevel(short value)
    {
        this._level = value;
    }

    #endregion != methods
}

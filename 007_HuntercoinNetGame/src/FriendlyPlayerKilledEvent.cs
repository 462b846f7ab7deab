#region using directives

using Mithril.Core.EventAggregator;

#endregion using directives

/// <summary>
/// Published by the hunter manager for each friendly player gone from the new snapshot, with a
/// text, the player's name and the position of its first hunter.
/// </summary>
public sealed class FriendlyPlayerKilledEvent : EventBase<HunterManager>
{
    /// <summary>
    /// Every value is set once here. The setters are private, so the event can't be changed after
    /// it is built.
    /// </summary>
    public FriendlyPlayerKilledEvent(HunterManager manager, string firstText, string playerName, short x, short y)
        : base(manager)
    {
        this._setFirstText(firstText);
        this._setPlayerName(playerName);
        this._setX(x);
        this._setY(y);
    }

    #region != fields

    private string _firstText;
    private string _playerName;
    private short _x;
    private short _y;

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

    public string GetPlayerName()
    {
        return this._playerName;
    }
    private void _setPlayerName(string value)
    {
        this._playerName = value;
    }

    public short GetX()
    {
        return this._x;
    }
    private void _setX(short value)
    {
        this._x = value;
    }

    public short GetY()
    {
        return this._y;
    }
    private void _setY(short value)
    {
        this._y = value;
    }

    #endregion != methods
}

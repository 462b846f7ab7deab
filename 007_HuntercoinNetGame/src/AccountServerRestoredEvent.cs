using Mithril.Core.EventAggregator;

public sealed class AccountServerRestoredEvent : EventBase<PlayerSession>
{
    private int _onlinePlayers;
    private string _userName;

    /// <summary>
    /// Published by a PlayerSession when the account server answers again, with the number of players
    /// online and the user name.
    /// </summary>
    public AccountServerRestoredEvent(PlayerSession session, int onlinePlayers, string userName)
        : base(session)
    {
        this._setOnlinePlayers(onlinePlayers);
        this._setUserName(userName);
    }

    public int GetOnlinePlayers()
    {
        return this._onlinePlayers;
    }
    private void _setOnlinePlayers(int value)
    {
        this._onlinePlayers = value;
    }

    public string GetUserName()
    {
        return this._userName;
    }
    private void _setUserName(string value)
    {
        this._userName = value;
    }
}

using Mithril.Core.EventAggregator;

/// <summary>
/// Published by a PlayerSession when the account sign-in succeeds; it carries no data.
/// </summary>
public sealed class ConnectSuccess : EventBase<PlayerSession>
{
    public ConnectSuccess(PlayerSession session) : base(session)
    {
    }
}

using Mithril.Core.EventAggregator;

/// <summary>
/// Published by a PlayerSession when the account server stops answering; it carries no data.
/// </summary>
public sealed class AccountServerLostEvent : EventBase<PlayerSession>
{
    public AccountServerLostEvent(PlayerSession session) : base(session)
    {
    }
}

using Mithril.Core.EventAggregator;

/// <summary>
/// An event whose session is a PlayerSession; it carries no data.
/// </summary>
public sealed class AccountServerLostEvent : EventBase<PlayerSession>
{
    public AccountServerLostEvent(PlayerSession session) : base(session)
    {
    }
}

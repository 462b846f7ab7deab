using Mithril.Core.EventAggregator;

/// <summary>
/// Published by a PlayerSession when the account session has ended; it carries no data.
/// </summary>
public sealed class SessionEndedEvent : EventBase<PlayerSession>
{
    public SessionEndedEvent(PlayerSession payload)
        :base(payload)
    {
    }
}

using Mithril.Core.EventAggregator;

/// <summary>
/// An event whose subscriber is a PlayerSession; it carries no data.
/// </summary>
public sealed class ConnectionEvent : EventBase<PlayerSession>
{
    public ConnectionEvent(PlayerSession subscriber) : base(subscriber)
    {
    }
}

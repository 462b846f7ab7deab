using Mithril.Core.EventAggregator;

/// <summary>
/// Event carrying a PlayerSession payload through the Mithril event aggregator.
/// </summary>
public sealed class PrimaryEvent : EventBase<PlayerSession>
{
    public PrimaryEvent(PlayerSession payload)
        :base(payload)
    {
    }
}

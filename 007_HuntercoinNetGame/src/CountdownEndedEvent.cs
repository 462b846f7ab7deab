using Mithril.Core.EventAggregator;

/// <summary>
/// Published by a CountdownComponent when its run ends or is aborted; it carries no data.
/// </summary>
public sealed class CountdownEndedEvent : EventBase<CountdownComponent>
{
    public CountdownEndedEvent(CountdownComponent countdown)
    : base(countdown) {
    }
}

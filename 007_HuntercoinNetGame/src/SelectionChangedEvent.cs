using Mithril.Core.EventAggregator;

/// <summary>
/// An event whose subscriber is a CountdownComponent; it carries no data.
/// </summary>
public sealed class SelectionChangedEvent : EventBase<CountdownComponent>
{
    public SelectionChangedEvent(CountdownComponent subscriber)
    : base(subscriber) {
    }
}

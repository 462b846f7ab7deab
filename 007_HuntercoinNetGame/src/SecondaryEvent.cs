using Mithril.Core.EventAggregator;

/// <summary>
/// Event carrying a ClientStates payload through the Mithril event aggregator.
/// </summary>
public sealed class SecondaryEvent : EventBase<ClientStates>
{
    public SecondaryEvent(ClientStates payload)
        :base(payload)
    {
    }
}

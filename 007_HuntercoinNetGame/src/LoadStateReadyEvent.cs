/*
 * An event that carries a ClientStates payload through the Mithril event aggregator.
 */
using Mithril.Core.EventAggregator;

public sealed class LoadStateReadyEvent : EventBase<ClientStates>
{
    public LoadStateReadyEvent(ClientStates payload)
        :base(payload)
    {
    }
}

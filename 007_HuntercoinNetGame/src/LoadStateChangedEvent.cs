/*
 * Carries a ClientStates value as the payload of an aggregator event.
 */
#region

using Mithril.Core.EventAggregator;

#endregion

public sealed class LoadStateChangedEvent : EventBase<ClientStates>
{
    public LoadStateChangedEvent(ClientStates model)
        : base(model)
    {
    }
}

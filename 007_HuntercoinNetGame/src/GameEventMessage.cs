#region

using Mithril.Core.EventAggregator;

#endregion

/// <summary>
/// Event carrying a ClientStates value through the Mithril event aggregator.
/// </summary>
public sealed class GameEventMessage : EventBase<ClientStates>
{
    public GameEventMessage(ClientStates model)
        : base(model)
    {
    }
}

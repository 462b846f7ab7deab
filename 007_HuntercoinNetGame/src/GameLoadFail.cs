using Mithril.Core.EventAggregator;

/// <summary>
/// Published by a ClientStates when the daemon does not answer or its game state cannot be loaded.
/// </summary>
public sealed class GameLoadFail : EventBase<ClientStates>
{
    public GameLoadFail(ClientStates source) : base(source)
    {
    }
}

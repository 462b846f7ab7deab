using Mithril.Core.EventAggregator;

/// <summary>
/// Event that carries no payload, raised with a ClientStates as source.
/// </summary>
public sealed class GameStateEvent : EventBase<ClientStates>
{
	public GameStateEvent(ClientStates source) : base(source)
	{
	}
}

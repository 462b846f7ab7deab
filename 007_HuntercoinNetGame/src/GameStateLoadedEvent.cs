/*
 * Event carrying only its ClientStates source, which is passed straight to the EventBase
 * constructor.
 */
using Mithril.Core.EventAggregator;

public sealed class GameStateLoadedEvent : EventBase<ClientStates>
{
	public GameStateLoadedEvent(ClientStates source) : base(source)
	{
	}
}

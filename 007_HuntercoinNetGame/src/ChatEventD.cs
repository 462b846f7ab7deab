using HuntercoinNetGame.Entity;
using Mithril.Core.EventAggregator;

/// <summary>
/// Published by the client game status after each rebuild from a new snapshot.
/// </summary>
public sealed class ChatEventD : EventBase<ClientGameStatus>
{
    public ChatEventD(ClientGameStatus status) : base(status)
    {
    }
}

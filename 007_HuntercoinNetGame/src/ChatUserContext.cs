/// <summary>
/// Immutable record. A chat user with the game player it matches (null when none).
/// </summary>
internal sealed class ChatUserContext<T0, T1>
{
    public ChatUserContext(T0 user, T1 gamePlayer)
    {
        this.user = user;
        this.gamePlayer = gamePlayer;
    }

    public T0 user { get; }

    public T1 gamePlayer { get; }
}

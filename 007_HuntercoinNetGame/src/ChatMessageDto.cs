/// <summary>
/// Immutable record. A stored chat room message as the page shows it.
/// </summary>
internal sealed class ChatMessageDto<T0, T1, T2, T3, T4>
{
    public ChatMessageDto(T0 sender, T1 time, T2 message, T3 isMe, T4 room)
    {
        this.sender = sender;
        this.time = time;
        this.message = message;
        this.isMe = isMe;
        this.room = room;
    }

    public T0 sender { get; }

    public T1 time { get; }

    public T2 message { get; }

    public T3 isMe { get; }

    public T4 room { get; }
}

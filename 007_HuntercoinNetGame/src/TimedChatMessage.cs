/// <summary>
/// Immutable record. A player's in-game message with its block time.
/// </summary>
internal sealed class TimedChatMessage<T0, T1, T2, T3>
{
    public TimedChatMessage(T0 time, T1 color, T2 name, T3 message)
    {
        this.time = time;
        this.color = color;
        this.name = name;
        this.message = message;
    }

    public T0 time { get; }

    public T1 color { get; }

    public T2 name { get; }

    public T3 message { get; }
}

/// <summary>
/// Immutable record. One line of the page's message log.
/// </summary>
internal sealed class LogEntry<T0, T1, T2, T3>
{
    public LogEntry(T0 time, T1 kind, T2 message, T3 image)
    {
        this.time = time;
        this.kind = kind;
        this.message = message;
        this.image = image;
    }

    public T0 time { get; }

    public T1 kind { get; }

    public T2 message { get; }

    public T3 image { get; }
}

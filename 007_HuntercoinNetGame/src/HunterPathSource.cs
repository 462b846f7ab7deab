/// <summary>
/// Immutable record. A hunter's updates with its first queued path (null when none).
/// </summary>
internal sealed class HunterPathSource<T0, T1>
{
    public HunterPathSource(T0 updates, T1 queuedMove)
    {
        this.updates = updates;
        this.queuedMove = queuedMove;
    }

    public T0 updates { get; }

    public T1 queuedMove { get; }
}

/// <summary>
/// Immutable record. A hunter entry with the queued updates of that hunter.
/// </summary>
internal sealed class HunterUpdatesPair<T0, T1>
{
    private readonly T0 key;

    public HunterUpdatesPair(T0 key, T1 hunterQueuedUpdates)
    {
        this.key = key;
        this.hunterQueuedUpdates = hunterQueuedUpdates;
    }

    public T0 GetKey()
    {
        return this.key;
    }

    public T1 hunterQueuedUpdates { get; }
}

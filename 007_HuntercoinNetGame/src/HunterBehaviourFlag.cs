/// <summary>
/// Immutable record. A hunter's behaviour entry with whether a destruct marker is queued for it.
/// </summary>
internal sealed class HunterBehaviourFlag<T0, T1>
{
    public HunterBehaviourFlag(T0 entry, T1 queuedDestruct)
    {
        this.entry = entry;
        this.queuedDestruct = queuedDestruct;
    }

    public T0 entry { get; }

    public T1 queuedDestruct { get; }
}

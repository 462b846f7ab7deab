/// <summary>
/// Immutable record. A hunter's behaviour entry with whether a destruct marker is queued for it.
/// </summary>
internal sealed class HunterBehaviourFlag<T0, T1>
{
    public HunterBehaviourFlag(T0 dli, T1 queuedDestruct)
    {
        this.dli = dli;
        this.queuedDestruct = queuedDestruct;
    }

    public T0 dli { get; }

    public T1 queuedDestruct { get; }
}

/// <summary>
/// Immutable record. A hunter's queued path entry with the hunter's behaviours.
/// </summary>
internal sealed class HunterBehaviourPair<T0, T1>
{
    public HunterBehaviourPair(T0 pathSource, T1 hunterBehaviourInfo)
    {
        this.pathSource = pathSource;
        this.hunterBehaviourInfo = hunterBehaviourInfo;
    }

    public T0 pathSource { get; }

    public T1 hunterBehaviourInfo { get; }
}

/// <summary>
/// Immutable record. A hunter's queued path entry with the hunter's behaviours.
/// </summary>
internal sealed class HunterBehaviourPair<T0, T1>
{
    public HunterBehaviourPair(T0 Hunter, T1 hunterBehaviourInfo)
    {
        this.Hunter = Hunter;
        this.hunterBehaviourInfo = hunterBehaviourInfo;
    }

    public T0 Hunter { get; }

    public T1 hunterBehaviourInfo { get; }
}

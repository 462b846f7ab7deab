/// <summary>
/// Immutable record. A player's troop entry with its team behaviours.
/// </summary>
internal sealed class BehaviourEntry<T0, T1>
{
    private readonly T0 key;

    public BehaviourEntry(T0 key, T1 playerBehavioursInfo)
    {
        this.key = key;
        this.playerBehavioursInfo = playerBehavioursInfo;
    }

    public T0 GetKey()
    {
        return this.key;
    }

    public T1 playerBehavioursInfo { get; }
}

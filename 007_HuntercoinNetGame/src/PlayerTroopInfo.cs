/// <summary>
/// Immutable record. One of the user's players with its queued updates.
/// </summary>
internal sealed class PlayerTroopInfo<T0, T1>
{
    public PlayerTroopInfo(T0 p, T1 playerQueuedUpdates)
    {
        this.p = p;
        this.playerQueuedUpdates = playerQueuedUpdates;
    }

    public T0 p { get; }

    public T1 playerQueuedUpdates { get; }
}

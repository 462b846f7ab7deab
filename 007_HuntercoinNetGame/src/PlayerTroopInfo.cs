/// <summary>
/// Immutable record. One of the user's players with its queued updates.
/// </summary>
internal sealed class PlayerTroopInfo<T0, T1>
{
    public PlayerTroopInfo(T0 player, T1 playerQueuedUpdates)
    {
        this.player = player;
        this.playerQueuedUpdates = playerQueuedUpdates;
    }

    public T0 player { get; }

    public T1 playerQueuedUpdates { get; }
}

/// <summary>
/// Immutable record. The scoreboard slot of a team colour with no player on the map.
/// </summary>
internal sealed class PlayerLoot<T0, T1>
{
    public PlayerLoot(T0 count, T1 loot)
    {
        this.count = count;
        this.loot = loot;
    }

    public T0 count { get; }

    public T1 loot { get; }
}

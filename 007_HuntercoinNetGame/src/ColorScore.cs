/// <summary>
/// Immutable record. One team colour's player count and loot on the scoreboard.
/// </summary>
internal sealed class ColorScore<T0, T1, T2>
{
    public ColorScore(T0 color, T1 count, T2 loot)
    {
        this.color = color;
        this.count = count;
        this.loot = loot;
    }

    public T0 color { get; }

    public T1 count { get; }

    public T2 loot { get; }
}

/// <summary>
/// Immutable record. The scoreboard sent to the page: four colour slots, loot totals, the crown holder and the disaster blocks.
/// </summary>
internal sealed class DisasterState<T0, T1, T2, T3, T4, T5, T6, T7, T8, T9, T10, T11>
{
    /// <summary>
    /// Arguments are stored in parameter order. Two arguments of the same type, such as the last
    /// and next disaster blocks, can be swapped without a compile error.
    /// </summary>
    public DisasterState(T0 firstColor, T1 secondColor, T2 thirdColor, T3 fourthColor, T4 lootOfPlayers, T5 lootOnMap, T6 totalLoot, T7 crownHolder, T8 crownLoot, T9 lastDisasterBlock, T10 nextDisasterBlock, T11 disasterStatus)
    {
        this.firstColor = firstColor;
        this.secondColor = secondColor;
        this.thirdColor = thirdColor;
        this.fourthColor = fourthColor;
        this.lootOfPlayers = lootOfPlayers;
        this.lootOnMap = lootOnMap;
        this.totalLoot = totalLoot;
        this.crownHolder = crownHolder;
        this.crownLoot = crownLoot;
        this.lastDisasterBlock = lastDisasterBlock;
        this.nextDisasterBlock = nextDisasterBlock;
        this.disasterStatus = disasterStatus;
    }

    /// <summary>
    /// Lower-case property names are kept as they stand; a serialiser that writes property names
    /// emits them unchanged.
    /// </summary>
    public T0 firstColor { get; }

    public T1 secondColor { get; }

    public T2 thirdColor { get; }

    public T3 fourthColor { get; }

    public T4 lootOfPlayers { get; }

    public T5 lootOnMap { get; }

    public T6 totalLoot { get; }

    public T7 crownHolder { get; }

    public T8 crownLoot { get; }

    public T9 lastDisasterBlock { get; }

    public T10 nextDisasterBlock { get; }

    public T11 disasterStatus { get; }
}

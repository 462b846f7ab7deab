/// <summary>
/// Immutable record. A troop report entry made from a pending transaction's tag (colour -1, no hunter).
/// </summary>
internal sealed class ColorNameHunter<T0, T1, T2>
{
    public ColorNameHunter(T0 color, T1 name, T2 hunter)
    {
        this.color = color;
        this.name = name;
        this.hunter = hunter;
    }

    public T0 color { get; }

    public T1 name { get; }

    public T2 hunter { get; }
}

/// <summary>
/// Immutable record. A hunter's speech label for the label page: text, team colour and anchors.
/// </summary>
internal sealed class HunterLabel<T0, T1, T2, T3, T4>
{
    public HunterLabel(T0 hunter, T1 label, T2 color, T3 horizontal, T4 vertical)
    {
        this.hunter = hunter;
        this.label = label;
        this.color = color;
        this.horizontal = horizontal;
        this.vertical = vertical;
    }

    public T0 hunter { get; }

    public T1 label { get; }

    public T2 color { get; }

    public T3 horizontal { get; }

    public T4 vertical { get; }
}

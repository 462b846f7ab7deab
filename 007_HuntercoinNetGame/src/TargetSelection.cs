/// <summary>
/// Immutable record. The targeted hunters sent to the page with the selected target's name.
/// </summary>
internal sealed class TargetSelection<T0, T1, T2>
{
    public TargetSelection(T0 flag, T1 selectedName, T2 hunters)
    {
        this.flag = flag;
        this.selectedName = selectedName;
        this.hunters = hunters;
    }

    public T0 flag { get; }

    public T1 selectedName { get; }

    public T2 hunters { get; }
}

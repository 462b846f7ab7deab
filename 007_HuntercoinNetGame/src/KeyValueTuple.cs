/// <summary>
/// Immutable record. A player's user hunter entry with the hunter it stands for.
/// </summary>
internal sealed class KeyValueTuple<T0, T1>
{
    private readonly T0 key;

    public KeyValueTuple(T0 key, T1 Value)
    {
        this.key = key;
        this.Value = Value;
    }

    public T0 Key()
    {
        return this.key;
    }

    public T1 Value { get; }
}

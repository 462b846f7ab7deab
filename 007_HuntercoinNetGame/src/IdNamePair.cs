/// <summary>
/// Immutable record. One behaviour assigned to a hunter: its instance id and name.
/// </summary>
internal sealed class IdNamePair<T0, T1>
{
    public IdNamePair(T0 id, T1 name)
    {
        this.id = id;
        this.name = name;
    }

    public T0 id { get; }

    public T1 name { get; }
}

/// <summary>
/// Immutable record. A queued path: its full name, points and state.
/// </summary>
internal sealed class PathInfo<T0, T1, T2>
{
    public PathInfo(T0 name, T1 points, T2 state)
    {
        this.name = name;
        this.points = points;
        this.state = state;
    }

    public T0 name { get; }

    public T1 points { get; }

    public T2 state { get; }
}

/// <summary>
/// Immutable pair of a pending name and one of its moves.
/// </summary>
internal sealed class PositionMove<T1, T2>
{
    public PositionMove(T1 p, T2 move)
    {
        this.P = p;
        this.Move = move;
    }

    public T1 P { get; }

    public T2 Move { get; }
}

/// <summary>
/// Immutable pair of a pending name and one of its moves.
/// </summary>
internal sealed class PositionMove<T1, T2>
{
    public PositionMove(T1 pendingName, T2 move)
    {
        this.PendingName = pendingName;
        this.Move = move;
    }

    public T1 PendingName { get; }

    public T2 Move { get; }
}

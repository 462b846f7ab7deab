/// <summary>
/// Immutable record. One targeted hunter as the page lists it.
/// </summary>
internal sealed class HunterReportRow<T0, T1, T2, T3, T4, T5, T6, T7, T8, T9, T10, T11, T12, T13>
{
    /// <summary>
    /// Each argument is stored unchanged under the property of the same name, with no checks; nulls
    /// pass through wherever the type parameter allows them, and every type is left to the caller.
    /// </summary>
    public HunterReportRow(T0 isGeneral, T1 color, T2 name, T3 loot, T4 life, T5 isMoving, T6 pathLen, T7 isOwn, T8 friendlyUser, T9 showPath, T10 pathColor, T11 poison, T12 hasPending, T13 pendingDestruct)
    {
        this.isGeneral = isGeneral;
        this.color = color;
        this.name = name;
        this.loot = loot;
        this.life = life;
        this.isMoving = isMoving;
        this.pathLen = pathLen;
        this.isOwn = isOwn;
        this.friendlyUser = friendlyUser;
        this.showPath = showPath;
        this.pathColor = pathColor;
        this.poison = poison;
        this.hasPending = hasPending;
        this.pendingDestruct = pendingDestruct;
    }

    public T0 isGeneral { get; }

    public T1 color { get; }

    public T2 name { get; }

    public T3 loot { get; }

    public T4 life { get; }

    public T5 isMoving { get; }

    public T6 pathLen { get; }

    public T7 isOwn { get; }

    public T8 friendlyUser { get; }

    public T9 showPath { get; }

    public T10 pathColor { get; }

    public T11 poison { get; }

    public T12 hasPending { get; }

    public T13 pendingDestruct { get; }
}

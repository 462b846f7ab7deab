/// <summary>
/// Immutable record. One chat user as the page lists it; users who are not players are green.
/// </summary>
internal sealed class ChatUserRow<T0, T1, T2, T3, T4>
{
    public ChatUserRow(T0 id, T1 status, T2 timezoneOffset, T3 hasAccount, T4 scoreColor)
    {
        this.id = id;
        this.status = status;
        this.timezoneOffset = timezoneOffset;
        this.hasAccount = hasAccount;
        this.scoreColor = scoreColor;
    }

    public T0 id { get; }

    public T1 status { get; }

    public T2 timezoneOffset { get; }

    public T3 hasAccount { get; }

    public T4 scoreColor { get; }
}

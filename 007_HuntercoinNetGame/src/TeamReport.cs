/// <summary>
/// Immutable record. The user's troops sent to the page: the selected player and hunter, the players and the pending transactions.
/// </summary>
internal sealed class TeamReport<T0, T1, T2, T3, T4>
{
    public TeamReport(T0 flag, T1 selectedPlayer, T2 selectedHunter, T3 players, T4 pending)
    {
        this.flag = flag;
        this.selectedPlayer = selectedPlayer;
        this.selectedHunter = selectedHunter;
        this.players = players;
        this.pending = pending;
    }

    public T0 flag { get; }

    public T1 selectedPlayer { get; }

    public T2 selectedHunter { get; }

    public T3 players { get; }

    public T4 pending { get; }
}

/// <summary>
/// Immutable record. The client status sent to the page.
/// </summary>
internal sealed class GameStatusReport<T0, T1, T2, T3, T4, T5, T6, T7, T8, T9, T10>
{
    /// <summary>
    /// Each value is set once here and exposed through get-only properties. The generic parameters
    /// fix the field names, while each field takes whatever type the caller passes.
    /// </summary>
    public GameStatusReport(T0 version, T1 connections, T2 block, T3 lastBlockDate, T4 lastLoadedBlockDate, T5 balance, T6 userName, T7 paymentExpiring, T8 disasterBlock, T9 nextDisasterBlock, T10 disasterMeter)
    {
        this.version = version;
        this.connections = connections;
        this.block = block;
        this.lastBlockDate = lastBlockDate;
        this.lastLoadedBlockDate = lastLoadedBlockDate;
        this.balance = balance;
        this.userName = userName;
        this.paymentExpiring = paymentExpiring;
        this.disasterBlock = disasterBlock;
        this.nextDisasterBlock = nextDisasterBlock;
        this.disasterMeter = disasterMeter;
    }

    public T0 version { get; }

    public T1 connections { get; }

    public T2 block { get; }

    public T3 lastBlockDate { get; }

    public T4 lastLoadedBlockDate { get; }

    public T5 balance { get; }

    public T6 userName { get; }

    public T7 paymentExpiring { get; }

    public T8 disasterBlock { get; }

    public T9 nextDisasterBlock { get; }

    public T10 disasterMeter { get; }
}

/// <summary>
/// Immutable record. The subscription plans dialog's data.
/// </summary>
internal sealed class PlanStatus<T0, T1, T2, T3>
{
    public PlanStatus(T0 connected, T1 message, T2 status, T3 plans)
    {
        this.connected = connected;
        this.message = message;
        this.status = status;
        this.plans = plans;
    }

    public T0 connected { get; }

    public T1 message { get; }

    public T2 status { get; }

    public T3 plans { get; }
}

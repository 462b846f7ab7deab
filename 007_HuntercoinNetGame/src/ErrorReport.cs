/// <summary>
/// Immutable record. The page's answer to a payment request: an error or a message, the other null.
/// </summary>
internal sealed class ErrorReport<T0, T1>
{
    public ErrorReport(T0 error, T1 message)
    {
        this.error = error;
        this.message = message;
    }

    public T0 error { get; }

    public T1 message { get; }
}

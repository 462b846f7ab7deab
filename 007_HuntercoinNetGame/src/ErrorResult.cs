/// <summary>
/// Immutable one-value record sent to the page as JSON; a null error means success.
/// </summary>
internal sealed class ErrorResult<T>
{
    public ErrorResult(T error)
    {
        this.error = error;
    }

    public T error { get; }
}

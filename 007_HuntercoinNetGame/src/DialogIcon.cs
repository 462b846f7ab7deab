/// <summary>
/// The icon MessageBoxDialog shows; Question also gives it Yes and No buttons.
/// </summary>
public enum DialogIcon
{
    Information,
    Warning,
    Error,
    Question
}

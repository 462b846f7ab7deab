/// <summary>
/// Immutable record. The login page's data: saved user name and password, the remember flag, a message and the news.
/// </summary>
internal sealed class AccountReport<T0, T1, T2, T3, T4>
{
    public AccountReport(T0 userName, T1 password, T2 rememberPassword, T3 message, T4 news)
    {
        this.userName = userName;
        this.password = password;
        this.rememberPassword = rememberPassword;
        this.message = message;
        this.news = news;
    }

    public T0 userName { get; }

    public T1 password { get; }

    public T2 rememberPassword { get; }

    public T3 message { get; }

    public T4 news { get; }
}

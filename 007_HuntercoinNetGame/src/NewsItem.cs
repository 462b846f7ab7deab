/// <summary>
/// Immutable record. One news entry for the login page.
/// </summary>
internal sealed class NewsItem<T0, T1, T2, T3, T4, T5>
{
    public NewsItem(T0 createdBy, T1 id, T2 title, T3 text, T4 date, T5 time)
    {
        this.createdBy = createdBy;
        this.id = id;
        this.title = title;
        this.text = text;
        this.date = date;
        this.time = time;
    }

    public T0 createdBy { get; }

    public T1 id { get; }

    public T2 title { get; }

    public T3 text { get; }

    public T4 date { get; }

    public T5 time { get; }
}

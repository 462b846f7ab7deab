using Mithril.Core.EventAggregator;

/// <summary>
/// Published by a PlayerSession with the title of a news entry not seen before; the title is set
/// only in the constructor.
/// </summary>
public sealed class NewsEvent : EventBase<PlayerSession>
{
    string title;
    public NewsEvent(PlayerSession session, string title)
        : base(session)
    {
        this.SetTitle(title);
    }

    public string GetTitle()
    {
        return this.title;
    }

    void SetTitle(string value)
    {
        this.title = value;
    }
}

using System;
using Mithril.Core.EventAggregator;

/// <summary>
/// Published when a countdown run starts, with its start and end positions, interval, scheduled
/// action, announce flag and label.
/// </summary>
public sealed class CountdownStartedEvent : EventBase<CountdownComponent>
{
    private readonly int start;
    private readonly int end;
    private readonly TimeSpan interval;
    private readonly CountdownComponent.ScheduledAction action;
    private readonly bool announce;
    private readonly string label;

    /// <summary>
    /// The countdown becomes the event's source through the base; the other values go into readonly
    /// fields and cannot change once the event is built.
    /// </summary>
    public CountdownStartedEvent(CountdownComponent countdown, int start, int end, TimeSpan interval, CountdownComponent.ScheduledAction action, bool announce, string label)
        : base(countdown)
    {
        this.start = start;
        this.end = end;
        this.interval = interval;
        this.action = action;
        this.announce = announce;
        this.label = label;
    }

    public int GetStart()
    {
        // Start and end are returned as given; nothing checks which of the two is larger.
        return this.start;
    }

    public int GetEnd()
    {
        return this.end;
    }

    public TimeSpan GetInterval()
    {
        return this.interval;
    }

    public CountdownComponent.ScheduledAction GetAction()
    {
        return this.action;
    }

    public bool IsAnnounce()
    {
        return this.announce;
    }

    public string GetLabel()
    {
        return this.label;
    }
}

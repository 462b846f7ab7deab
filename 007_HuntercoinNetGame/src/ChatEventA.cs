using System;
using Mithril.Core.EventAggregator;

/// <summary>
/// Published when a countdown run starts. The getters keep the names its readers call them by:
/// elapsed is the start position, connection count the end position, timeout the interval, uptime
/// the scheduled action, peak flag the announce flag and peak the label.
/// </summary>
public sealed class ChatEventA : EventBase<CountdownComponent>
{
    private readonly int start;
    private readonly int end;
    private readonly TimeSpan interval;
    private readonly CountdownComponent.ScheduledAction action;
    private readonly bool announce;
    private readonly string label;

    public ChatEventA(CountdownComponent countdown, int start, int end, TimeSpan interval, CountdownComponent.ScheduledAction action, bool announce, string label)
        : base(countdown)
    {
        this.start = start;
        this.end = end;
        this.interval = interval;
        this.action = action;
        this.announce = announce;
        this.label = label;
    }

    public int GetElapsed()
    {
        return this.start;
    }

    public int GetConnectionCount()
    {
        return this.end;
    }

    public TimeSpan GetTimeout()
    {
        return this.interval;
    }

    public CountdownComponent.ScheduledAction GetUptime()
    {
        return this.action;
    }

    public bool HasPeak()
    {
        return this.announce;
    }

    public string GetPeak()
    {
        return this.label;
    }
}

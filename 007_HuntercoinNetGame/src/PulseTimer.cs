/// <summary>
/// Whether GetValue climbs from 0 to 1 over a run (Rising) or drops from 1 to 0 (Falling).
/// </summary>
public enum PulseCurve
{
    Rising,
    Falling
}

/// <summary>
/// Whether a run's time counts up from zero (Forward) or down from the full length (Backward).
/// </summary>
public enum PulseDirection
{
    Forward,
    Backward
}

/// <summary>
/// Runs once over a fixed length, fed by OnUpdate, and then calls Elapsed and holds its end value.
/// Restart, or a new curve through SetCurve, starts the next run.
/// </summary>
public sealed class PulseTimer
{
    /// <summary>
    /// A field, not an event, so callers can both assign and add handlers.
    /// </summary>
    public StateChangeHandler Elapsed;

    private PulseCurve curve;
    private PulseDirection direction;
    private float length;
    private double time;
    private bool running;

    public PulseTimer(PulseCurve curve, PulseDirection direction, float seconds)
    {
        this.curve = curve;
        this.direction = direction;
        this.length = seconds;
        Restart();
    }

    public PulseCurve GetCurve()
    {
        return curve;
    }

    public void SetCurve(PulseCurve value)
    {
        curve = value;
        Restart();
    }

    public void Restart()
    {
        time = 0;
        running = true;
    }

    /// <summary>
    /// Adds the seconds to the run; the run that reaches its length stops there and calls Elapsed
    /// once, after it has stopped, so the handler may start the next run.
    /// </summary>
    public void OnUpdate(double seconds)
    {
        if (!running)
        {
            return;
        }
        time += seconds;
        if (time >= length)
        {
            time = length;
            running = false;
            if (Elapsed != null)
            {
                Elapsed(this);
            }
        }
    }

    /// <summary>
    /// The run's progress from 0 to 1, e.g. 0.25 after 0.5 s of a 2 s Rising Forward run; Falling
    /// and Backward each turn it around.
    /// </summary>
    public float GetValue()
    {
        float progress = length > 0f ? (float)(time / length) : 1f;
        if (direction == PulseDirection.Backward)
        {
            progress = 1f - progress;
        }
        return curve == PulseCurve.Rising ? progress : 1f - progress;
    }
}

/// <summary>
/// The PulseTimer is the only argument, so one handler can serve several timers and tell them
/// apart.
/// </summary>
public delegate void StateChangeHandler(PulseTimer timer);

/*
 * Holds a name, a count and a timestamp as public fields.
 */
using System;

public sealed class TimedRecord
{
    public string Name;

    public int Count;

    public DateTime Timestamp;
}

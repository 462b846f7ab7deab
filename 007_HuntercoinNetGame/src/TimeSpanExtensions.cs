using System;

public static class TimeSpanExtensions {
	private static readonly DateTime UnixEpoch = new DateTime(1970, 1, 1, 0, 0, 0, 0);
	/// <summary>
	/// Treats the span as seconds after 1970-01-01. For example, 86400 seconds gives 1970-01-02.
	/// The DateTime kind is Unspecified.
	/// </summary>
	public static DateTime ToDateTime(this TimeSpan span) {
		return UnixEpoch.AddSeconds(span.TotalSeconds);
	}
}

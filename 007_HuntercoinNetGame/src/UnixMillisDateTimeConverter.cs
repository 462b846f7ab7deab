using System;
using Newtonsoft.Json;

/// <summary>
/// We need a class converter, since the date format given is raw milliseconds.
/// </summary>
public sealed class UnixMillisDateTimeConverter : JsonConverter
{
	public override bool CanConvert(System.Type objectType)
	{
		return (objectType == typeof(DateTime));
	}

	public override object ReadJson(JsonReader reader, System.Type objectType, object existingValue, JsonSerializer serializer)
	{
		// The token is read through its string form, so both integer and string JSON values parse.
		long Milliseconds = long.Parse(reader.Value.ToString());

		// The DateTime Kind is Unspecified, not Utc.
		return new DateTime(1970, 1, 1).AddMilliseconds(Milliseconds);
	}

	public override void WriteJson(JsonWriter writer, object value, JsonSerializer serializer)
	{
		// Only reading is supported. Serialising a DateTime with this converter throws.
		throw new NotSupportedException();
	}
}

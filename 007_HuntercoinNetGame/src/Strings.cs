/// <summary>
/// Names and messages of the game's own code; each value is its member name.
/// </summary>
public static class Strings
{
    public const string PathProperty = "PathProperty";
    public const string PathQueuedProperty = "PathQueuedProperty";
    public const string HavePendingTransactionSuccess = "HavePendingTransactionSuccess";
    public const string WriteEnterName = "WriteEnterName";
    public const string WriteAlreadyContains = "WriteAlreadyContains";
    public const string WriteNotReadyForConsequenceReserve = "WriteNotReadyForConsequenceReserve";
    public const string FilePathReserve = "FilePathReserve";
    public const string WriteSerialized = "WriteSerialized";
    public const string WriteSerializingError = "WriteSerializingError";
    public const string WriteNotDetectedFile = "WriteNotDetectedFile";
    public const string WriteDeserialized = "WriteDeserialized";
    public const string WriteDeserializingError = "WriteDeserializingError";
    public const string InvalidAddress = "InvalidAddress";
    public const string UnknownCommand = "UnknownCommand";
    public const string InvalidUserName = "InvalidUserName";
    public const string LoginRefused = "LoginRefused";
    public const string UnknownPlan = "UnknownPlan";
}

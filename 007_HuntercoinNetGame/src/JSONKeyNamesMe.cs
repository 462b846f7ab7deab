namespace HuntercoinMithrilEdition
{
    /// <summary>
    /// JSON property names; the id is its own member name. A move's path
    /// and destruct keys are the ones PendingNameUpdate.Create reads back from the pending list.
    /// </summary>
    public static class JSONKeyNamesMe
    {
        public const string botManagerId = nameof(botManagerId);
        public static readonly string botManagerPath = StringTable.GetString(-1916506820);
        public static readonly string botManagerPathIntraMaps = StringTable.GetString(-1916505880);
    }
}

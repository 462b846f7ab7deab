namespace HuntercoinMithrilEdition
{
    /// <summary>
    /// JSON property names; not in the first commit, so each value is its own member name.
    /// </summary>
    public static class JSONKeyNamesMe
    {
        public const string botManagerId = nameof(botManagerId);
        public const string botManagerPath = nameof(botManagerPath);
        public const string botManagerPathIntraMaps = nameof(botManagerPathIntraMaps);
    }
}

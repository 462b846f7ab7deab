namespace HuntercoinMithrilEdition
{
    /// <summary>
    /// Control names; not in the first commit, so each value is its own member name.
    /// </summary>
    public static class GUINamesMe
    {
        public const string botManagerWindow = nameof(botManagerWindow);
    }
}

namespace HuntercoinMithrilEdition
{
    /// <summary>
    /// Control names; each value is its own member name.
    /// </summary>
    public static class GUINamesMe
    {
        public const string botManagerWindow = nameof(botManagerWindow);
    }
}

namespace HuntercoinMithrilEdition.Properties
{
    /// <summary>
    /// Texts of the crown side window; each value is its own member name.
    /// </summary>
    public static class Resources
    {
        /// <summary>
        /// Renaming a member also changes its value, since nameof yields the new name; as const
        /// values are inlined, code compiled against the old constant keeps the old text until
        /// rebuilt.
        /// </summary>
        public const string guiBotManagerWindowTitle = nameof(guiBotManagerWindowTitle);
        public const string guiTextEmpty = nameof(guiTextEmpty);
        public const string tooltipBotManagerWindowShowPath = nameof(tooltipBotManagerWindowShowPath);
        public const string tooltipBotManagerWindowRemoveTargetedPosition = nameof(tooltipBotManagerWindowRemoveTargetedPosition);
        public const string tooltipBotManagerWindowToggleRow = nameof(tooltipBotManagerWindowToggleRow);
        public const string clientMessageTrackingNotifier = nameof(clientMessageTrackingNotifier);
        public const string botManagerPlayerInterMapOutput = nameof(botManagerPlayerInterMapOutput);
        public const string botManagerPlayerIntraMapOutput = nameof(botManagerPlayerIntraMapOutput);
    }
}

namespace HuntercoinMithrilEdition
{
    /// <summary>
    /// Texture names; each value is its own member name.
    /// </summary>
    public static class ResourceNamesME
    {
        public const string guiButtonMSIcon1 = nameof(guiButtonMSIcon1);
        public const string guiButtonMSIcon3 = nameof(guiButtonMSIcon3);
        public const string removeTargetedPositionBtnIconName = nameof(removeTargetedPositionBtnIconName);
    }
}

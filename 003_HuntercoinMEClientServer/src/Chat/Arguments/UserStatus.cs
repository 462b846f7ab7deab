namespace HuntercoinME.ClientServer.Chat.Arguments
{
    /// <summary>
    /// Status of a chat user.
    /// </summary>
    public enum UserStatus
    {
        Online
    }
}

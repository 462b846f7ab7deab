using System;

namespace HuntercoinME.ClientServer.Chat.Arguments
{
    /// <summary>
    /// A chat user: nick, time zone offset (hours) and status.
    /// </summary>
    [Serializable]
    public class UserInfo
    {
        public string Nick { get; set; }

        public int TimezoneOffset { get; set; }

        public UserStatus Status { get; set; }
    }
}

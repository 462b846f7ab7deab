using System;

namespace HuntercoinME.ClientServer.Chat.Arguments
{
    /// <summary>
    /// The players a user broadcasts to a room; null players means the broadcast stopped.
    /// </summary>
    [Serializable]
    public class UserPlayers
    {
        public string Nick { get; set; }

        public string[] Players { get; set; }
    }
}

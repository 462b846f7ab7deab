using System;

namespace HuntercoinME.ClientServer.Chat.Arguments
{
    /// <summary>
    /// A chat room as the server lists it.
    /// </summary>
    [Serializable]
    public class ChatRoom
    {
        public string Name { get; set; }

        public string Description { get; set; }

        public bool HasPassword { get; set; }

        public virtual int UsersCount { get; set; }
    }
}

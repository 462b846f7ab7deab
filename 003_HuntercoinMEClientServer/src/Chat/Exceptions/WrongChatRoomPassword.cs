using System;
using System.Runtime.Serialization;

namespace HuntercoinME.ClientServer.Chat.Exceptions
{
    /// <summary>
    /// Exception for joining a chat room with wrong password.
    /// </summary>
    [Serializable]
    public class WrongChatRoomPassword : ApplicationException
    {
        /// <summary>
        /// Default constructor.
        /// </summary>
        public WrongChatRoomPassword()
        {

        }

        /// <summary>
        /// Constructor for serializing.
        /// </summary>
        public WrongChatRoomPassword(SerializationInfo serializationInfo, StreamingContext context)
            : base(serializationInfo, context)
        {

        }

        /// <summary>
        /// Constructor with message.
        /// </summary>
        /// <param name="message">Exception message</param>
        public WrongChatRoomPassword(string message)
            : base(message)
        {

        }
    }
}

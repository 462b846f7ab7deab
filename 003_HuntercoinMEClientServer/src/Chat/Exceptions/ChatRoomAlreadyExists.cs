using System;
using System.Runtime.Serialization;

namespace HuntercoinME.ClientServer.Chat.Exceptions
{
    /// <summary>
    /// Exception for creating an already exists chat room.
    /// </summary>
    [Serializable]
    public class ChatRoomAlreadyExists : ApplicationException
    {
        /// <summary>
        /// Default constructor.
        /// </summary>
        public ChatRoomAlreadyExists()
        {

        }

        /// <summary>
        /// Constructor for serializing.
        /// </summary>
        public ChatRoomAlreadyExists(SerializationInfo serializationInfo, StreamingContext context)
            : base(serializationInfo, context)
        {

        }

        /// <summary>
        /// Constructor with message.
        /// </summary>
        /// <param name="message">Exception message</param>
        public ChatRoomAlreadyExists(string message)
            : base(message)
        {

        }
    }
}

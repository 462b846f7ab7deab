using System;
using System.Runtime.Serialization;

namespace HuntercoinME.ClientServer.Chat.Exceptions
{
    /// <summary>
    /// Exception for not found error.
    /// </summary>
    [Serializable]
    public class ChatRoomNotFound : ApplicationException
    {
        /// <summary>
        /// Default constructor.
        /// </summary>
        public ChatRoomNotFound()
        {

        }

        /// <summary>
        /// Constructor for serializing.
        /// </summary>
        public ChatRoomNotFound(SerializationInfo serializationInfo, StreamingContext context)
            : base(serializationInfo, context)
        {

        }

        /// <summary>
        /// Constructor with message.
        /// </summary>
        /// <param name="message">Exception message</param>
        public ChatRoomNotFound(string message)
            : base(message)
        {

        }
    }
}

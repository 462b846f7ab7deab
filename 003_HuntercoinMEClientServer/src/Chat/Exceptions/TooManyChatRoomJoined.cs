using System;
using System.Runtime.Serialization;

namespace HuntercoinME.ClientServer.Chat.Exceptions
{
    /// <summary>
    /// Exception for joining one or more chat rooms when the
    /// maximum number of allowed rooms is reached.
    /// </summary>
    [Serializable]
    public class TooManyChatRoomJoined : ApplicationException
    {
        /// <summary>
        /// Default constructor.
        /// </summary>
        public TooManyChatRoomJoined()
        {

        }

        /// <summary>
        /// Constructor for serializing.
        /// </summary>
        public TooManyChatRoomJoined(SerializationInfo serializationInfo, StreamingContext context)
            : base(serializationInfo, context)
        {

        }

        /// <summary>
        /// Constructor with message.
        /// </summary>
        /// <param name="message">Exception message</param>
        public TooManyChatRoomJoined(string message)
            : base(message)
        {

        }
    }
}

using System;
using System.Runtime.Serialization;

namespace HuntercoinME.ClientServer.Chat.Exceptions
{
    /// <summary>
    /// Exception for selecting a nick already in use for a specific chat room.
    /// </summary>
    [Serializable]
    public class NickInUseException : ApplicationException
    {
        /// <summary>
        /// Default constructor.
        /// </summary>
        public NickInUseException()
        {

        }

        /// <summary>
        /// Constructor for serializing.
        /// </summary>
        public NickInUseException(SerializationInfo serializationInfo, StreamingContext context)
            : base(serializationInfo, context)
        {

        }

        /// <summary>
        /// Constructor with message.
        /// </summary>
        /// <param name="message">Exception message</param>
        public NickInUseException(string message)
            : base(message)
        {

        }
    }
}

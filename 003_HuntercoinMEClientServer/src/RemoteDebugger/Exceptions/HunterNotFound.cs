using System;
using System.Runtime.Serialization;

namespace HuntercoinME.ClientServer.RemoteDebugger.Exceptions
{
    /// <summary>
    /// Exception for not found error.
    /// </summary>
    [Serializable]
    public class HunterNotFound : ApplicationException
    {
        /// <summary>
        /// Default constructor.
        /// </summary>
        public HunterNotFound()
        {

        }

        /// <summary>
        /// Constructor for serializing.
        /// </summary>
        public HunterNotFound(SerializationInfo serializationInfo, StreamingContext context)
            : base(serializationInfo, context)
        {

        }

        /// <summary>
        /// Constructor with message.
        /// </summary>
        /// <param name="message">Exception message</param>
        public HunterNotFound(string message)
            : base(message)
        {

        }
    }
}

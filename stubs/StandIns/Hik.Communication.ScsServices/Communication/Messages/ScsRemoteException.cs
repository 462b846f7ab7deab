// Stands in for the SCS library's Hik.Communication.ScsServices.Communication.Messages.ScsRemoteException.
using System;
using System.Runtime.Serialization;

namespace Hik.Communication.ScsServices.Communication.Messages
{
    /// <summary>
    /// Thrown by a proxy call when the remote method threw; the remote exception is the inner one.
    /// </summary>
    [Serializable]
    public class ScsRemoteException : Exception
    {
        public ScsRemoteException(string message, Exception innerException)
            : base(message, innerException)
        {
        }

        protected ScsRemoteException(SerializationInfo serializationInfo, StreamingContext context)
            : base(serializationInfo, context)
        {
        }
    }
}

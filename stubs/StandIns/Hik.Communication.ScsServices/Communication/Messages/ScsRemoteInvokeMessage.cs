// Stands in for the SCS library's remote-invoke messages: one frame type for a call and its reply.
using System;

namespace Hik.Communication.ScsServices.Communication.Messages
{
    [Serializable]
    internal sealed class ScsRemoteInvokeMessage
    {
        public long MessageId;

        /// <summary>
        /// The call this message replies to; 0 for a call.
        /// </summary>
        public long RepliedMessageId;

        public string ServiceClassName;

        public string MethodName;

        public object[] Parameters;

        public object ReturnValue;

        public ScsRemoteException RemoteException;
    }
}

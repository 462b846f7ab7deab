// Stands in for the SCS library's service proxies: a transparent proxy of an interface whose
// calls go over an RpcChannel.
using System;
using System.Runtime.Remoting.Messaging;
using System.Runtime.Remoting.Proxies;

namespace Hik.Communication.ScsServices.Communication
{
    internal sealed class RemoteInvokeProxy<T> : RealProxy
        where T : class
    {
        private readonly Func<RpcChannel> channel;

        /// <param name="channel">Gives the current connection, or null when there is none.</param>
        public RemoteInvokeProxy(Func<RpcChannel> channel)
            : base(typeof(T))
        {
            this.channel = channel;
        }

        public T Proxy
        {
            get { return (T)this.GetTransparentProxy(); }
        }

        public override IMessage Invoke(IMessage msg)
        {
            var call = (IMethodCallMessage)msg;
            try
            {
                RpcChannel current = this.channel();
                if (current == null)
                {
                    throw new InvalidOperationException("Client is not connected to the server.");
                }

                return new ReturnMessage(current.Invoke(typeof(T).Name, call.MethodName, call.Args), null, 0, call.LogicalCallContext, call);
            }
            catch (Exception ex)
            {
                return new ReturnMessage(ex, call);
            }
        }
    }
}

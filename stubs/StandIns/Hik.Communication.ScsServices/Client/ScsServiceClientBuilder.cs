// Stands in for the SCS library's Hik.Communication.ScsServices.Client.ScsServiceClientBuilder.
using System;
using System.Net.Sockets;
using Hik.Communication.Scs.Communication;
using Hik.Communication.Scs.Communication.EndPoints;
using Hik.Communication.Scs.Communication.EndPoints.Tcp;
using Hik.Communication.ScsServices.Communication;
using Hik.Communication.ScsServices.Communication.Messages;

namespace Hik.Communication.ScsServices.Client
{
    public static class ScsServiceClientBuilder
    {
        /// <summary>
        /// A client of service T at the end point; the server's calls back are made on
        /// <paramref name="clientObject"/>, by method name.
        /// </summary>
        public static IScsServiceClient<T> CreateClient<T>(ScsEndPoint endpoint, object clientObject = null)
            where T : class
        {
            return new ScsServiceClient<T>((ScsTcpEndPoint)endpoint, clientObject);
        }

        private sealed class ScsServiceClient<T> : IScsServiceClient<T>
            where T : class
        {
            private const int ConnectTimeout = 15000;

            private readonly ScsTcpEndPoint endPoint;
            private readonly object clientObject;
            private RpcChannel channel;

            public ScsServiceClient(ScsTcpEndPoint endPoint, object clientObject)
            {
                this.endPoint = endPoint;
                this.clientObject = clientObject;
                this.ServiceProxy = new RemoteInvokeProxy<T>(() => this.channel).Proxy;
            }

            public event EventHandler Connected;

            public event EventHandler Disconnected;

            public T ServiceProxy { get; private set; }

            public CommunicationStates CommunicationState
            {
                get { return this.channel != null && this.channel.IsOpen ? CommunicationStates.Connected : CommunicationStates.Disconnected; }
            }

            public void Connect()
            {
                var tcp = new TcpClient();
                try
                {
                    IAsyncResult connecting = tcp.BeginConnect(this.endPoint.IpAddress, this.endPoint.TcpPort, null, null);
                    if (!connecting.AsyncWaitHandle.WaitOne(ConnectTimeout))
                    {
                        throw new TimeoutException("Could not connect to " + this.endPoint.IpAddress + ":" + this.endPoint.TcpPort + " in time.");
                    }

                    tcp.EndConnect(connecting);
                }
                catch (Exception)
                {
                    tcp.Close();
                    throw;
                }

                var opened = new RpcChannel(tcp, this.Dispatch);
                opened.Closed += (sender, e) => this.Raise(this.Disconnected);
                this.channel = opened;
                opened.Start(null);
                this.Raise(this.Connected);
            }

            public void Disconnect()
            {
                if (this.channel != null)
                {
                    this.channel.Close();
                }
            }

            private void Raise(EventHandler handler)
            {
                if (handler != null)
                {
                    handler(this, EventArgs.Empty);
                }
            }

            private object Dispatch(ScsRemoteInvokeMessage call)
            {
                return this.clientObject.GetType().GetMethod(call.MethodName).Invoke(this.clientObject, call.Parameters);
            }
        }
    }
}

// Stands in for the SCS library's Hik.Communication.ScsServices.Service.ScsServiceBuilder and its
// service application: a TCP listener serving each client on its own RpcChannel.
using System;
using System.Collections.Concurrent;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using Hik.Communication.Scs.Communication.EndPoints;
using Hik.Communication.Scs.Communication.EndPoints.Tcp;
using Hik.Communication.ScsServices.Communication;
using Hik.Communication.ScsServices.Communication.Messages;

namespace Hik.Communication.ScsServices.Service
{
    public static class ScsServiceBuilder
    {
        public static IScsServiceApplication CreateService(ScsEndPoint endPoint)
        {
            return new ScsServiceApplication((ScsTcpEndPoint)endPoint);
        }

        private sealed class ScsServiceApplication : IScsServiceApplication
        {
            private readonly TcpListener listener;
            private readonly ConcurrentDictionary<string, Tuple<Type, ScsService>> services = new ConcurrentDictionary<string, Tuple<Type, ScsService>>();
            private readonly ConcurrentDictionary<long, ServiceClient> clients = new ConcurrentDictionary<long, ServiceClient>();
            private long lastClientId;

            public ScsServiceApplication(ScsTcpEndPoint endPoint)
            {
                IPAddress address = endPoint.IpAddress == null ? IPAddress.Loopback : IPAddress.Parse(endPoint.IpAddress);
                this.listener = new TcpListener(address, endPoint.TcpPort);
            }

            public event EventHandler<ServiceClientEventArgs> ClientConnected;

            public void Start()
            {
                this.listener.Start();
                new Thread(this.Accept) { IsBackground = true }.Start();
            }

            public void Stop()
            {
                this.listener.Stop();
                foreach (ServiceClient client in this.clients.Values)
                {
                    client.Channel.Close();
                }
            }

            public void AddService<TServiceInterface, TServiceClass>(TServiceClass service)
                where TServiceClass : ScsService, TServiceInterface
                where TServiceInterface : class
            {
                this.services[typeof(TServiceInterface).Name] = Tuple.Create(typeof(TServiceInterface), (ScsService)service);
            }

            public bool RemoveService<TServiceInterface>()
                where TServiceInterface : class
            {
                Tuple<Type, ScsService> removed;
                return this.services.TryRemove(typeof(TServiceInterface).Name, out removed);
            }

            private void Accept()
            {
                try
                {
                    while (true)
                    {
                        TcpClient tcp = this.listener.AcceptTcpClient();
                        var client = new ServiceClient(Interlocked.Increment(ref this.lastClientId));
                        client.Channel = new RpcChannel(tcp, call => this.Dispatch(client, call));
                        client.Channel.Closed += (sender, e) => this.OnClosed(client);
                        this.clients[client.ClientId] = client;
                        client.Channel.Start(() => this.OnConnected(client));
                    }
                }
                catch (Exception)
                {
                    // The listener was stopped.
                }
            }

            private void OnConnected(ServiceClient client)
            {
                EventHandler<ServiceClientEventArgs> handler = this.ClientConnected;
                if (handler != null)
                {
                    handler(this, new ServiceClientEventArgs(client));
                }
            }

            private void OnClosed(ServiceClient client)
            {
                ServiceClient removed;
                this.clients.TryRemove(client.ClientId, out removed);
                client.RaiseDisconnected();
            }

            private object Dispatch(ServiceClient client, ScsRemoteInvokeMessage call)
            {
                Tuple<Type, ScsService> service;
                if (!this.services.TryGetValue(call.ServiceClassName, out service))
                {
                    throw new InvalidOperationException("There is no service " + call.ServiceClassName + ".");
                }

                IScsServiceClient previous = ScsService.Caller;
                ScsService.Caller = client;
                try
                {
                    return service.Item1.GetMethod(call.MethodName).Invoke(service.Item2, call.Parameters);
                }
                finally
                {
                    ScsService.Caller = previous;
                }
            }
        }

        private sealed class ServiceClient : IScsServiceClient
        {
            public ServiceClient(long clientId)
            {
                this.ClientId = clientId;
            }

            public event EventHandler Disconnected;

            public long ClientId { get; private set; }

            public RpcChannel Channel { get; set; }

            public T GetClientProxy<T>()
                where T : class
            {
                return new RemoteInvokeProxy<T>(() => this.Channel).Proxy;
            }

            public void RaiseDisconnected()
            {
                EventHandler handler = this.Disconnected;
                if (handler != null)
                {
                    handler(this, EventArgs.Empty);
                }
            }
        }
    }
}

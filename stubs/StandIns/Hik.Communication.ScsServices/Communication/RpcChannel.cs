// Stands in for the SCS library's TCP messaging and request/reply layer: one connection carrying
// remote calls both ways, each a BinaryFormatter frame after a 4-byte length.
using System;
using System.Collections.Concurrent;
using System.IO;
using System.Net.Sockets;
using System.Reflection;
using System.Runtime.Serialization.Formatters.Binary;
using System.Threading;
using Hik.Communication.ScsServices.Communication.Messages;

namespace Hik.Communication.ScsServices.Communication
{
    /// <summary>
    /// Replies are handed over by the read loop; incoming calls run in order on one worker thread,
    /// which keeps serving incoming calls while it waits for a reply of its own, so calls made
    /// inside callbacks do not deadlock.
    /// </summary>
    internal sealed class RpcChannel
    {
        private const int CallTimeout = 60000;

        private readonly TcpClient tcp;
        private readonly NetworkStream stream;
        private readonly Func<ScsRemoteInvokeMessage, object> dispatch;
        private readonly object writeLock = new object();
        private readonly BlockingCollection<Action> inbox = new BlockingCollection<Action>();
        private readonly ConcurrentDictionary<long, PendingCall> pending = new ConcurrentDictionary<long, PendingCall>();
        private Thread worker;
        private long lastMessageId;
        private int closed;

        public RpcChannel(TcpClient tcp, Func<ScsRemoteInvokeMessage, object> dispatch)
        {
            this.tcp = tcp;
            this.stream = tcp.GetStream();
            this.dispatch = dispatch;
        }

        public event EventHandler Closed;

        public bool IsOpen
        {
            get { return this.closed == 0; }
        }

        /// <summary>
        /// Starts the threads; <paramref name="first"/> runs on the worker before any incoming call.
        /// </summary>
        public void Start(Action first)
        {
            if (first != null)
            {
                this.inbox.Add(first);
            }

            this.worker = new Thread(this.Work) { IsBackground = true };
            this.worker.Start();
            new Thread(this.Read) { IsBackground = true }.Start();
        }

        public object Invoke(string serviceClassName, string methodName, object[] parameters)
        {
            var call = new PendingCall();
            var message = new ScsRemoteInvokeMessage { MessageId = Interlocked.Increment(ref this.lastMessageId), ServiceClassName = serviceClassName, MethodName = methodName, Parameters = parameters };
            this.pending[message.MessageId] = call;
            try
            {
                if (!this.IsOpen)
                {
                    throw new InvalidOperationException("Client is not connected to the server.");
                }

                this.Send(message);
                int deadline = Environment.TickCount + CallTimeout;
                while (!call.Done.IsSet)
                {
                    int left = deadline - Environment.TickCount;
                    if (left <= 0)
                    {
                        throw new TimeoutException("No reply to " + methodName + " in time.");
                    }

                    Action action;
                    if (Thread.CurrentThread != this.worker)
                    {
                        call.Done.Wait(left);
                    }
                    else if (this.inbox.TryTake(out action, Math.Min(left, 20)))
                    {
                        Run(action);
                    }
                }
            }
            finally
            {
                PendingCall removed;
                this.pending.TryRemove(message.MessageId, out removed);
            }

            if (call.Reply == null)
            {
                throw new IOException("The connection closed before " + methodName + " was answered.");
            }

            if (call.Reply.RemoteException != null)
            {
                throw call.Reply.RemoteException;
            }

            return call.Reply.ReturnValue;
        }

        public void Close()
        {
            if (Interlocked.Exchange(ref this.closed, 1) != 0)
            {
                return;
            }

            this.tcp.Close();
            foreach (PendingCall call in this.pending.Values)
            {
                call.Done.Set();
            }

            this.inbox.CompleteAdding();
            EventHandler handler = this.Closed;
            if (handler != null)
            {
                handler(this, EventArgs.Empty);
            }
        }

        private static void Run(Action action)
        {
            try
            {
                action();
            }
            catch (Exception)
            {
                // A reply that can no longer be sent: the connection is closing.
            }
        }

        private void Work()
        {
            foreach (Action action in this.inbox.GetConsumingEnumerable())
            {
                Run(action);
            }
        }

        private void Read()
        {
            try
            {
                byte[] header;
                while ((header = this.ReadExactly(4)) != null)
                {
                    var message = (ScsRemoteInvokeMessage)new BinaryFormatter().Deserialize(new MemoryStream(this.ReadExactly(BitConverter.ToInt32(header, 0))));
                    PendingCall call;
                    if (message.RepliedMessageId == 0)
                    {
                        this.inbox.Add(() => this.Answer(message));
                    }
                    else if (this.pending.TryGetValue(message.RepliedMessageId, out call))
                    {
                        call.Reply = message;
                        call.Done.Set();
                    }
                }
            }
            catch (Exception)
            {
                // The socket was closed or sent something unreadable: the connection is over.
            }

            this.Close();
        }

        private byte[] ReadExactly(int count)
        {
            var buffer = new byte[count];
            for (int read = 0, n; read < count; read += n)
            {
                n = this.stream.Read(buffer, read, count - read);
                if (n == 0)
                {
                    return null;
                }
            }

            return buffer;
        }

        private void Answer(ScsRemoteInvokeMessage call)
        {
            var reply = new ScsRemoteInvokeMessage { RepliedMessageId = call.MessageId };
            try
            {
                reply.ReturnValue = this.dispatch(call);
            }
            catch (TargetInvocationException ex)
            {
                reply.RemoteException = new ScsRemoteException(ex.InnerException.Message, ex.InnerException);
            }
            catch (Exception ex)
            {
                reply.RemoteException = new ScsRemoteException(ex.Message, ex);
            }

            this.Send(reply);
        }

        private void Send(ScsRemoteInvokeMessage message)
        {
            var frame = new MemoryStream();
            frame.Write(new byte[4], 0, 4);
            new BinaryFormatter().Serialize(frame, message);
            byte[] bytes = frame.ToArray();
            BitConverter.GetBytes(bytes.Length - 4).CopyTo(bytes, 0);
            lock (this.writeLock)
            {
                this.stream.Write(bytes, 0, bytes.Length);
            }
        }

        private sealed class PendingCall
        {
            public readonly ManualResetEventSlim Done = new ManualResetEventSlim();

            public ScsRemoteInvokeMessage Reply;
        }
    }
}

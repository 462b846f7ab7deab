using System;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Reflection;
using System.Text;
using System.Threading;
using Newtonsoft.Json;

/// <summary>
/// Carries messages from a second launch of the program to the first one on this machine, over a
/// loopback TCP port worked out from the program and the message kind. Each message is one JSON
/// line; handlers run on the listening thread.
/// </summary>
public sealed class SingleInstanceChannel<T>
{
    public enum MessageKind
    {
        OpenUri
    }

    private MessageKind kind;
    private Action<T> handlers;
    private TcpListener listener;

    public SingleInstanceChannel(MessageKind kind)
    {
        this.kind = kind;
    }

    /// <summary>
    /// Sends one message to the first instance; throws when no instance listens.
    /// </summary>
    public static void Send(MessageKind kind, T message)
    {
        using (TcpClient client = new TcpClient())
        {
            client.Connect(IPAddress.Loopback, GetPort(kind));
            using (StreamWriter writer = new StreamWriter(client.GetStream(), new UTF8Encoding(false)))
            {
                writer.WriteLine(JsonConvert.SerializeObject(message));
            }
        }
    }

    /// <summary>
    /// Adds a handler for the messages received.
    /// </summary>
    public void AddHandler(Action<T> handler)
    {
        handlers += handler;
    }

    /// <summary>
    /// Starts listening; a failure to take the port is thrown here. Connections are then accepted
    /// on a background thread for the rest of the run.
    /// </summary>
    public void StartListening()
    {
        listener = new TcpListener(IPAddress.Loopback, GetPort(kind));
        listener.Start();
        Thread thread = new Thread(Listen);
        thread.IsBackground = true;
        thread.Start();
    }

    private void Listen()
    {
        while (true)
        {
            using (TcpClient client = listener.AcceptTcpClient())
            {
                // A broken or malformed message is dropped; an exception here would end the
                // program, since this thread has no other handler.
                try
                {
                    string line = new StreamReader(client.GetStream(), Encoding.UTF8).ReadLine();
                    if (line != null && handlers != null)
                    {
                        handlers(JsonConvert.DeserializeObject<T>(line));
                    }
                }
                catch (Exception)
                {
                }
            }
        }
    }

    /// <summary>
    /// A port in the dynamic range 49152-65535, the same for every copy of this program, from an
    /// FNV-1a hash of the assembly name and the kind.
    /// </summary>
    private static int GetPort(MessageKind kind)
    {
        string name = Assembly.GetExecutingAssembly().GetName().Name + "." + kind;
        uint hash = 2166136261;
        foreach (char c in name)
        {
            hash = (hash ^ c) * 16777619;
        }
        return 49152 + (int)(hash % 16384);
    }
}

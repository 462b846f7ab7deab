// Stands in for the external chat server that ChatClient talks to: serves IChatService on
// 127.0.0.1 at the port given first; further arguments name rooms open from the start.
using System;
using System.Globalization;
using System.Linq;
using System.Threading;
using Hik.Communication.Scs.Communication.EndPoints.Tcp;
using Hik.Communication.ScsServices.Service;
using HuntercoinME.ClientServer.Chat.Contracts;

namespace ChatServer
{
    public static class Program
    {
        public static int Main(string[] args)
        {
            if (args.Length == 0)
            {
                Console.Error.WriteLine("usage: ChatServer.exe PORT [ROOM ...]");
                return 2;
            }

            IScsServiceApplication server = Start(int.Parse(args[0], CultureInfo.InvariantCulture), args.Skip(1).ToArray());
            Console.WriteLine("Chat server on 127.0.0.1:" + args[0]);
            Thread.Sleep(Timeout.Infinite);
            server.Stop();
            return 0;
        }

        /// <summary>
        /// Starts a chat server on 127.0.0.1 with the given rooms open, without a password.
        /// </summary>
        public static IScsServiceApplication Start(int port, params string[] rooms)
        {
            var service = new ChatService();
            foreach (string room in rooms)
            {
                service.AddRoom(room);
            }

            IScsServiceApplication server = ScsServiceBuilder.CreateService(new ScsTcpEndPoint("127.0.0.1", port));
            server.AddService<IChatService, ChatService>(service);
            server.Start();
            return server;
        }
    }
}

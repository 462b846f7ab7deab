using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using Hik.Communication.ScsServices.Communication.Messages;
using Hik.Communication.ScsServices.Service;
using HuntercoinME.ClientServer.Chat.Arguments;
using HuntercoinME.ClientServer.Chat.Exceptions;
using HuntercoinME.ClientServer.Client;
using NLog;
using Xunit;

namespace Tests.Chat
{
    /// <summary>
    /// ChatClients talking over loopback to the chat server stand-in, started in-process.
    /// </summary>
    public class ChatClientTests : IDisposable
    {
        private static readonly TimeSpan Wait = TimeSpan.FromSeconds(10);

        /// <summary>
        /// Each test instance gets its own port, so servers of different tests do not share one.
        /// </summary>
        private readonly int port = FreePort();
        private readonly IScsServiceApplication server;
        private readonly List<ChatClient> clients = new List<ChatClient>();

        public ChatClientTests()
        {
            this.server = ChatServer.Program.Start(this.port);
        }

        public void Dispose()
        {
            this.clients.ForEach(c => c.Disconnect());
            this.server.Stop();
        }

        internal static int FreePort()
        {
            // Port 0 lets the system pick a free port. It is released again before the server
            // binds it.
            var listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            int port = ((IPEndPoint)listener.LocalEndpoint).Port;
            listener.Stop();
            return port;
        }

        private ChatClient NewClient(string nick)
        {
            // A separate folder per client keeps the data and logs of clients apart. The "N"
            // format gives 32 hex digits without dashes.
            string folder = Path.Combine(Path.GetTempPath(), "chat-tests", Guid.NewGuid().ToString("N"));
            var client = new ChatClient("127.0.0.1", this.port, folder, false) { CurrentUser = new UserInfo { Nick = nick, Status = UserStatus.Online } };
            this.clients.Add(client);
            return client;
        }

        private ChatClient LoggedIn(string nick)
        {
            ChatClient client = this.NewClient(nick);
            bool loggedIn = false;
            client.LoggedIn += (s, e) => loggedIn = true;
            client.Connect();
            // Checked right after Connect, so LoggedIn must be raised before Connect returns.
            Assert.True(loggedIn);
            Assert.True(client.IsConnected);
            return client;
        }

        /// <summary>
        /// Events arrive on other threads, so each test waits up to 10 s for the next one. On
        /// timeout it fails with the event type's name.
        /// </summary>
        private static T Next<T>(BlockingCollection<T> seen)
        {
            T item;
            Assert.True(seen.TryTake(out item, Wait), "no " + typeof(T).Name + " in time");
            return item;
        }

        [Fact]
        public void TwoUsersShareAPasswordRoomWithRoomAndPrivateMessages()
        {
            ChatClient ann = this.LoggedIn("ann");
            ChatClient bob = this.LoggedIn("bob");
            var bobRooms = new BlockingCollection<ChatClient.NewChatRoomArgs>();
            var annJoins = new BlockingCollection<ChatClient.UserJoinedChatRoomEventArgs>();
            var bobMessages = new BlockingCollection<ChatClient.ChatRoomMessageReceivedEventArgs>();
            var annPrivate = new BlockingCollection<ChatClient.PrivateMessageReceivedEventArgs>();
            var annLeaves = new BlockingCollection<ChatClient.UserLeftChatRoomEventArgs>();
            var bobLeft = new BlockingCollection<ChatClient.LeftChatRoomEventArgs>();
            var bobJoined = new BlockingCollection<ChatClient.JoinedChatRoomEventArgs>();
            bob.NewChatRoom += (s, e) => bobRooms.Add(e);
            ann.UserJoinedChatRoom += (s, e) => annJoins.Add(e);
            bob.ChatRoomMessageReceived += (s, e) => bobMessages.Add(e);
            ann.PrivateMessageReceived += (s, e) => annPrivate.Add(e);
            ann.UserLeftChatRoom += (s, e) => annLeaves.Add(e);
            bob.LeftChatRoom += (s, e) => bobLeft.Add(e);
            bob.JoinedChatRoom += (s, e) => bobJoined.Add(e);

            ann.CreateChatRoom(new ChatRoom { Name = "hunters" }, "secret");
            Assert.True(Next(bobRooms).ChatRoom.HasPassword);
            ann.JoinChatRoom("hunters", "secret");

            // A wrong password reaches the caller as an ScsRemoteException wrapping
            // WrongChatRoomPassword. The room stays unjoined for bob.
            var refused = Assert.Throws<ScsRemoteException>(() => bob.JoinChatRoom("hunters", "guess"));
            Assert.IsType<WrongChatRoomPassword>(refused.InnerException);
            Assert.False(bob.ChatRooms.Single(r => r.Name == "hunters").IsUserConnected);

            bob.JoinChatRoom("hunters", "secret");
            Assert.True(Next(bobJoined).ChatRoom.IsUserConnected);
            Assert.Equal("bob", Next(annJoins).User.Nick);
            // The names are sorted, so the order in which the server lists users does not matter.
            Assert.Equal(new[] { "ann", "bob" }, ann.ChatRooms.Single(r => r.Name == "hunters").GetUsers().Select(u => u.Nick).OrderBy(n => n));

            ann.SendMessageToRoom("hunters", new ChatMessage("hello room"));
            ChatClient.ChatRoomMessageReceivedEventArgs roomMessage = Next(bobMessages);
            Assert.Equal("hunters", roomMessage.ChatRoom.Name);
            Assert.Equal("ann", roomMessage.Message.Sender);
            // The room keeps exactly one message, the one ann sent.
            Assert.Equal("hello room", roomMessage.ChatRoom.Messages.GetAll().Single().Message.MessageText);

            bob.SendPrivateMessage("ann", new ChatMessage("psst"));
            ChatClient.PrivateMessageReceivedEventArgs privateMessage = Next(annPrivate);
            Assert.Equal("bob", privateMessage.Message.Sender);
            Assert.Equal("psst", privateMessage.Message.MessageText);

            bob.LeaveChatRoom("hunters");
            Assert.Equal("hunters", Next(bobLeft).ChatRoom.Name);
            Assert.Equal("bob", Next(annLeaves).User.Nick);
            Assert.Equal(new[] { "ann" }, ann.ChatRooms.Single(r => r.Name == "hunters").GetUsers().Select(u => u.Nick));
        }

        [Fact]
        public void NickInUseIsRefusedWithTheServersReason()
        {
            this.LoggedIn("ann");
            ChatClient second = this.NewClient("ann");
            string error = null;
            second.LoginError += (s, e) => error = e.Error;

            second.Connect();

            // The reported error is the nick that is already in use.
            Assert.Equal("ann", error);
            Assert.False(second.IsConnected);
        }

        [Fact]
        public void PrivateQueryIsAnsweredFromInsideTheCallback()
        {
            ChatClient ann = this.LoggedIn("ann");
            ChatClient bob = this.LoggedIn("bob");
            var answers = new BlockingCollection<ChatMessage>();
            // ann sends her answer from inside her own receive callback. The test needs that send
            // to go out and reach bob.
            ann.PrivateMessageReceived += (s, e) => ann.SendPrivateMessage(e.Message.Sender, new ChatMessage("re: " + e.Message.MessageText));
            bob.PrivateMessageReceived += (s, e) => answers.Add(e.Message);

            bob.SendPrivateMessage("ann", new ChatMessage("status"));

            ChatMessage answer = Next(answers);
            Assert.Equal("ann", answer.Sender);
            Assert.Equal("re: status", answer.MessageText);
        }

        [Fact]
        public void PlayersAreBroadcastToTheActiveRoomButNotToGlobalChat()
        {
            ChatClient ann = this.LoggedIn("ann");
            ChatClient bob = this.LoggedIn("bob");
            var broadcasts = new BlockingCollection<UserPlayers>();
            bob.UserBroadcastPlayers += (s, e) => broadcasts.Add(e.UserPlayers);
            ann.CreateChatRoom(new ChatRoom { Name = "team" }, string.Empty);
            // The room was created with an empty password, and joining passes null.
            ann.JoinChatRoom("team", null);
            bob.JoinChatRoom("team", null);

            ann.ActiveRoomName = "Global Chat";
            // Assert.Throws wants the exact type, so a subclass of Exception would fail this
            // check.
            Assert.Throws<Exception>(() => ann.BroadcastPlayers(new[] { "p1" }));
            ann.ActiveRoomName = "team";
            ann.BroadcastPlayers(new[] { "p1", "p2" });

            UserPlayers players = Next(broadcasts);
            Assert.Equal("ann", players.Nick);
            Assert.Equal(new[] { "p1", "p2" }, players.Players);
        }

        [Fact]
        public void HunterSpeechReachesTheOtherUsers()
        {
            ChatClient ann = this.LoggedIn("ann");
            ChatClient bob = this.LoggedIn("bob");
            var speech = new BlockingCollection<HunterChatMessage>();
            bob.HunterChatMessageReceived += (s, e) => speech.Add(e.Message);

            ann.SendHunterMessage(new HunterChatMessage("ann.1", "follow me"));

            HunterChatMessage said = Next(speech);
            Assert.Equal("ann.1", said.HunterName);
            Assert.Equal("follow me", said.MessageText);
        }

        [Fact]
        public void ServerGoingAwayLogsOutAndLaterSendsFail()
        {
            ChatClient ann = this.LoggedIn("ann");
            var loggedOut = new BlockingCollection<EventArgs>();
            ann.LoggedOut += (s, e) => loggedOut.Add(e);

            // Dispose stops the server a second time after this test.
            this.server.Stop();

            Next(loggedOut);
            Assert.False(ann.IsConnected);
            // Once logged out, sends throw InvalidOperationException.
            Assert.Throws<InvalidOperationException>(() => ann.SendMessageToRoom("Global Chat", new ChatMessage("anyone?")));
        }

        [Fact]
        public void RoomMessageWithBracesIsWrittenToTheRoomLog()
        {
            // The client is never connected; writing the room log needs no connection.
            ChatClient ann = this.NewClient("ann");

            // The braces must come through into the log exactly as written.
            ann.LogChatRoomMessage("hunters", "bob", "meet at {10,12}");

            // Flushing makes NLog write buffered entries before the file is read.
            LogManager.Flush();
            string file = Path.Combine(ann.DataFolder, "ChatRooms", "hunters_" + DateTime.Now.ToString("yyyy-MM-dd") + ".log");
            // FileShare.ReadWrite lets the file be opened while the logger may still hold it open
            // for writing.
            using (var reader = new StreamReader(new FileStream(file, FileMode.Open, FileAccess.Read, FileShare.ReadWrite)))
            {
                Assert.Contains("meet at {10,12}", reader.ReadToEnd());
            }
        }
    }
}

// Stands in for the external chat server's service: signs users in by nick, keeps rooms with
// optional passwords and relays messages, lists and broadcasts to the clients through IChatClient.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Hik.Communication.ScsServices.Service;
using HuntercoinME.ClientServer.Chat.Arguments;
using HuntercoinME.ClientServer.Chat.Contracts;
using HuntercoinME.ClientServer.Chat.Exceptions;

namespace ChatServer
{
    public class ChatService : ScsService, IChatService
    {
        /// <summary>
        /// The room every client lists before it has the server's list (ChatClient).
        /// </summary>
        public const string GlobalRoom = "Global Chat";

        public const int MaxJoinedRooms = 10;

        private readonly object sync = new object();
        private readonly Dictionary<long, User> users = new Dictionary<long, User>();
        private readonly Dictionary<string, Room> rooms = new Dictionary<string, Room>();

        public ChatService()
        {
            this.AddRoom(GlobalRoom);
        }

        public void AddRoom(string name)
        {
            lock (this.sync)
            {
                this.rooms[name] = new Room { Info = new ChatRoom { Name = name } };
            }
        }

        public void Login(UserInfo userInfo)
        {
            IScsServiceClient client = this.CurrentClient;
            var user = new User { Info = userInfo, Client = client.GetClientProxy<IChatClient>() };
            List<User> others;
            List<ChatRoom> roomList;
            lock (this.sync)
            {
                if (this.users.Values.Any(u => u.Info.Nick == userInfo.Nick))
                {
                    throw new NickInUseException(userInfo.Nick);
                }

                others = this.users.Values.ToList();
                this.users[client.ClientId] = user;
                roomList = this.rooms.Values.Select(r => r.Snapshot()).ToList();
            }

            client.Disconnected += (sender, e) => this.Logout(client.ClientId);
            Notify(new[] { user }, c => c.Initialize(userInfo));
            Notify(new[] { user }, c => c.GetRoomList(roomList));
            Notify(others, c => c.OnUserLogin(userInfo));
        }

        public void SendMessageToRoom(string chatRoomName, ChatMessage message)
        {
            User user;
            Room room = this.Find(chatRoomName, out user);
            message.Sender = user.Info.Nick;
            Notify(this.Members(room), c => c.OnMessageToRoom(chatRoomName, message));
        }

        public void ChangeStatus(UserStatus newStatus)
        {
            User user = this.Caller();
            user.Info.Status = newStatus;
            List<User> others;
            List<Room> joined;
            lock (this.sync)
            {
                others = this.users.Values.Where(u => u != user).ToList();
                joined = this.rooms.Values.Where(r => r.Members.Contains(user)).ToList();
            }

            Notify(others, c => c.OnUserStatusChange(user.Info.Nick, newStatus));
            foreach (Room room in joined)
            {
                List<User> members = this.Members(room);
                UserInfo[] list = members.Select(u => u.Info).ToArray();
                Notify(members, c => c.GetUserList(room.Info.Name, list));
            }
        }

        public void SendPrivateMessage(string nick, ChatMessage message)
        {
            User user = this.Caller();
            message.Sender = user.Info.Nick;
            List<User> target;
            lock (this.sync)
            {
                target = this.users.Values.Where(u => u.Info.Nick == nick).ToList();
            }

            Notify(target, c => c.OnPrivateMessage(message));
        }

        public void CreateChatRoom(ChatRoom newRoom, string password)
        {
            this.Caller();
            var room = new Room { Info = new ChatRoom { Name = newRoom.Name, Description = newRoom.Description, HasPassword = !string.IsNullOrEmpty(password) }, Password = password };
            List<User> everyone;
            ChatRoom info;
            lock (this.sync)
            {
                if (this.rooms.ContainsKey(newRoom.Name))
                {
                    throw new ChatRoomAlreadyExists(newRoom.Name);
                }

                this.rooms[newRoom.Name] = room;
                everyone = this.users.Values.ToList();
                info = room.Snapshot();
            }

            Notify(everyone, c => c.OnNewChatRoom(info));
        }

        public void JoinChatRoom(string chatRoomName, string password)
        {
            User user = this.Caller();
            List<User> others;
            UserInfo[] list;
            bool joined;
            lock (this.sync)
            {
                Room room = this.Get(chatRoomName);
                if (room.Info.HasPassword && room.Password != password)
                {
                    throw new WrongChatRoomPassword(chatRoomName);
                }

                joined = !room.Members.Contains(user);
                if (joined && this.rooms.Values.Count(r => r.Members.Contains(user)) >= MaxJoinedRooms)
                {
                    throw new TooManyChatRoomJoined(chatRoomName);
                }

                others = room.Members.ToList();
                if (joined)
                {
                    room.Members.Add(user);
                }

                list = room.Members.Select(u => u.Info).ToArray();
            }

            Notify(new[] { user }, c => c.OnJoinedRoom(chatRoomName, list));
            if (joined)
            {
                Notify(others, c => c.OnUserJoinedRoom(chatRoomName, user.Info));
            }
        }

        public void LeaveChatRoom(string chatRoomName)
        {
            User user;
            Room room = this.Find(chatRoomName, out user);
            this.Leave(room, user);
            Notify(new[] { user }, c => c.OnLeftRoom(chatRoomName));
        }

        public void BroadcastPlayers(string chatRoomName, UserPlayers userPlayers)
        {
            User user;
            Room room = this.Find(chatRoomName, out user);
            Notify(this.Members(room).Where(u => u != user), c => c.OnUserBroadcastPlayers(userPlayers));
        }

        public void SendHunterMessage(HunterChatMessage message)
        {
            User user = this.Caller();
            List<User> others;
            lock (this.sync)
            {
                others = this.users.Values.Where(u => u != user).ToList();
            }

            Notify(others, c => c.OnHunterMessage(message));
        }

        /// <summary>
        /// Queues the callback for each recipient: a user's callbacks run in order, after the call
        /// that caused them has been answered, so a client waiting for that answer is not called
        /// back meanwhile.
        /// </summary>
        private static void Notify(IEnumerable<User> recipients, Action<IChatClient> callback)
        {
            foreach (User recipient in recipients)
            {
                lock (recipient)
                {
                    recipient.Callbacks = recipient.Callbacks.ContinueWith(t =>
                    {
                        try
                        {
                            callback(recipient.Client);
                        }
                        catch (Exception)
                        {
                            // A client that went away; it is logged out when its connection closes.
                        }
                    }, TaskScheduler.Default);
                }
            }
        }

        private User Caller()
        {
            lock (this.sync)
            {
                User user;
                if (!this.users.TryGetValue(this.CurrentClient.ClientId, out user))
                {
                    throw new InvalidOperationException();
                }

                return user;
            }
        }

        private Room Get(string chatRoomName)
        {
            Room room;
            if (!this.rooms.TryGetValue(chatRoomName, out room))
            {
                throw new ChatRoomNotFound(chatRoomName);
            }

            return room;
        }

        private Room Find(string chatRoomName, out User user)
        {
            user = this.Caller();
            lock (this.sync)
            {
                return this.Get(chatRoomName);
            }
        }

        private List<User> Members(Room room)
        {
            lock (this.sync)
            {
                return room.Members.ToList();
            }
        }

        private void Leave(Room room, User user)
        {
            List<User> remaining;
            lock (this.sync)
            {
                if (!room.Members.Remove(user))
                {
                    return;
                }

                remaining = room.Members.ToList();
            }

            Notify(remaining, c => c.OnUserLeftRoom(room.Info.Name, user.Info));
        }

        private void Logout(long clientId)
        {
            User user;
            List<Room> joined;
            List<User> others;
            lock (this.sync)
            {
                if (!this.users.TryGetValue(clientId, out user))
                {
                    return;
                }

                this.users.Remove(clientId);
                joined = this.rooms.Values.Where(r => r.Members.Contains(user)).ToList();
                others = this.users.Values.ToList();
            }

            foreach (Room room in joined)
            {
                this.Leave(room, user);
            }

            Notify(others, c => c.OnUserLogout(user.Info.Nick));
        }

        private sealed class User
        {
            public UserInfo Info;

            public IChatClient Client;

            public Task Callbacks = Task.FromResult(0);
        }

        private sealed class Room
        {
            public ChatRoom Info;

            public string Password;

            public readonly List<User> Members = new List<User>();

            /// <summary>
            /// The room as clients see it; call under the lock.
            /// </summary>
            public ChatRoom Snapshot()
            {
                return new ChatRoom { Name = this.Info.Name, Description = this.Info.Description, HasPassword = this.Info.HasPassword, UsersCount = this.Members.Count };
            }
        }
    }
}

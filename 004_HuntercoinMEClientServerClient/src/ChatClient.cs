/*
 * Client side of a chat service built on the Scs remote-call library. The class calls the server
 * through an IChatService proxy, and it also passes itself to the client builder, so the server
 * can call back into its IChatClient methods. Those callbacks update a local list of
 * ClientChatRoom objects (users, messages, joined flag) and then raise matching .NET events for
 * the UI. Connect builds a TCP client whose Connected handler logs in with CurrentUser, so
 * Initialize must come before Connect. NLog is configured once in the constructor, writing debug,
 * error and per-room CSV files under DataFolder.
 */
using Hik.Communication.Scs.Client;
using Hik.Communication.Scs.Communication.EndPoints.Tcp;
using Hik.Communication.ScsServices.Client;
using Hik.Communication.ScsServices.Communication.Messages;
using HuntercoinME.ClientServer.Chat.Arguments;
using HuntercoinME.ClientServer.Chat.Contracts;
using NLog;
using NLog.Config;
using NLog.Layouts;
using NLog.Targets;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace HuntercoinME.ClientServer.Client
{
    public class ChatClient : IChatClient
    {
        #region Properties

        /// <summary>
        /// Null until Connect and again after Disconnect closes a connected client. Every outgoing
        /// call goes through its ServiceProxy, so those calls need a prior Connect.
        /// </summary>
        private IScsServiceClient<IChatService> _scsClient;

        /// <summary>
        /// Seeded by the constructor, then replaced with a new list object by each GetRoomList.
        /// Code holding an earlier reference keeps the old rooms, so look rooms up through this
        /// property each time.
        /// </summary>
        public List<ClientChatRoom> ChatRooms { get; private set; }

        /// <summary>
        /// False when no client exists; otherwise mirrors the Scs communication state, which can
        /// change without any call on this class.
        /// </summary>
        public bool IsConnected
        {
            get
            {
                if (_scsClient == null)
                    return false;
                return _scsClient.CommunicationState == Hik.Communication.Scs.Communication.CommunicationStates.Connected;
            }
        }

        public UserInfo CurrentUser { get; set; }
        public int ServerPort { get; set; }
        public string ServerAddress { get; set; }
        /// <summary>
        /// Read by BroadcastPlayers and cleared by LeaveChatRoom. Nothing in this class sets it to
        /// a room, so callers must assign it.
        /// </summary>
        public string ActiveRoomName { get; set; }
        /// <summary>
        /// Root folder for every log file; it is created in the constructor if missing.
        /// </summary>
        public string DataFolder { get; private set; }

        public bool EnableDebug { get; set; }

        #endregion

        #region Ctr

        /// <summary>
        /// Fields are assigned before InitNLog, because InitNLog builds its file paths from
        /// DataFolder. The seeded "Global Chat" room lets callbacks for that name find a room
        /// before any server room list arrives; the same literal is checked in BroadcastPlayers.
        /// </summary>
        public ChatClient(string serverAddress, int serverPort, string dataFolder, bool enableDebug)
        {
            ChatRooms = new List<ClientChatRoom>();
            ChatRooms.Add(new ClientChatRoom { Name = "Global Chat" });

            ServerAddress = serverAddress;
            ServerPort = serverPort;
            DataFolder = dataFolder;
            EnableDebug = enableDebug;

            if (!Directory.Exists(DataFolder))
                Directory.CreateDirectory(DataFolder);

            InitNLog(enableDebug);
        }

        #endregion

        #region IChatClient

        /// <summary>
        /// Must run before Connect, since the login in ScsClient_Connected sends this user.
        /// GetUserList also reads its Nick.
        /// </summary>
        public void Initialize(Chat.Arguments.UserInfo currentUser)
        {
            CurrentUser = currentUser;
        }

        /// <summary>
        /// Rooms are matched by exact name; a list for an unknown room is dropped with no event.
        /// Example: users [alice, bob, me] with CurrentUser.Nick "me" leaves alice and bob in the
        /// room, and the event carries those two.
        /// </summary>
        public void GetUserList(string chatRoomName, UserInfo[] users)
        {
            var chatRoom = ChatRooms.FirstOrDefault(cr => cr.Name == chatRoomName);
            if (chatRoom == null)
                return;

            // The list is the room's whole user list, so users who left are dropped.
            chatRoom.Users.ClearAll();
            foreach (var user in users)
            {
                // The own nick is skipped here, whereas OnJoinedRoom stores every user it
                // receives.
                if (user.Nick == CurrentUser.Nick)
                    continue;
                // Writing by indexer means a repeated nick overwrites the earlier entry instead of
                // adding a second one.
                chatRoom.Users[user.Nick] = user;
            }

            if (UserListReceived != null)
                UserListReceived(this, new GetUserListEventArgs(chatRoom, chatRoom.Users.GetAllItems()));
        }

        /// <summary>
        /// Each server room becomes a new ClientChatRoom. A room whose name also existed in the old
        /// list gets that old room passed to SetStatuses, so client-side state carries over. Rooms
        /// missing from the new list are gone, including the seeded Global Chat unless the server
        /// lists it.
        /// </summary>
        public void GetRoomList(List<Chat.Arguments.ChatRoom> chatRooms)
        {
            var oldChatRooms = ChatRooms;
            ChatRooms = chatRooms.Select(cr => new ClientChatRoom(cr)).ToList();

            // With an empty old list there is nothing to carry over, so the name lookups are
            // skipped.
            if (oldChatRooms.Count > 0)
            {
                foreach (var chatRoom in ChatRooms)
                {
                    var oldChatRoom = oldChatRooms.FirstOrDefault(cr => cr.Name == chatRoom.Name);
                    if (oldChatRoom != null)
                        chatRoom.SetStatuses(oldChatRoom);
                }
            }

            if (RoomListReceived != null)
                RoomListReceived(this, new GetRoomListEventArgs(ChatRooms));
        }

        public void OnMessageToRoom(string chatRoom, Chat.Arguments.ChatMessage message)
        {
            // A message for a room not in ChatRooms is discarded and raises no event.
            var room = ChatRooms.FirstOrDefault(cr => cr.Name == chatRoom);
            if (room != null)
            {
                // The queued copy is stamped with local time at arrival.
                room.Messages.Enqueue(new ClientChatMessage(DateTime.Now, message));
                if (ChatRoomMessageReceived != null)
                    ChatRoomMessageReceived(this, new ChatRoomMessageReceivedEventArgs(room, message));
            }
        }

        public void OnPrivateMessage(Chat.Arguments.ChatMessage message)
        {
            // Private messages are not stored anywhere in this class; handlers of the event are
            // the only place they reach.
            if (PrivateMessageReceived != null)
                PrivateMessageReceived(this, new PrivateMessageReceivedEventArgs(message));
        }

        /// <summary>
        /// Sent when a user connects - SERVER CALL
        /// </summary>
        public void OnUserLogin(UserInfo userInfo)
        {
            if (UserConnected != null)
                UserConnected(this, new UserConnectedEventArgs(userInfo));
        }

        /// <summary>
        /// Sent when a user logs out - SERVER CALL
        /// </summary>
        public void OnUserLogout(string nick)
        {
            if (UserDisconnected != null)
                UserDisconnected(this, new UserDisconnectedEventArgs(nick));
        }

        /// <summary>
        /// Sent when a user's status changed - SERVER CALL
        /// </summary>
        public void OnUserStatusChange(string nick, Chat.Arguments.UserStatus newStatus)
        {

        }

        /// <summary>
        /// Pings automatically
        /// </summary>
        public bool OnPing()
        {
            return true;
        }

        public void OnNewChatRoom(Chat.Arguments.ChatRoom chatRoom)
        {
            // Only name, description and the password flag are copied. There is no check for an
            // existing room with that name, and the name lookups elsewhere use FirstOrDefault, so
            // with a repeated name the earlier entry is the one found.
            var newRoom = new ClientChatRoom { Name = chatRoom.Name, Description = chatRoom.Description, HasPassword = chatRoom.HasPassword };
            ChatRooms.Add(newRoom);

            if (NewChatRoom != null)
                NewChatRoom(this, new NewChatRoomArgs(newRoom));
        }

        public void OnUserJoinedRoom(string chatRoomName, Chat.Arguments.UserInfo userInfo)
        {
            // Join notices for unknown rooms are ignored without raising an event.
            var chatRoom = ChatRooms.FirstOrDefault(cr => cr.Name == chatRoomName);
            if (chatRoom == null)
                return;
            chatRoom.AddUser(userInfo);

            if (UserJoinedChatRoom != null)
                UserJoinedChatRoom(this, new UserJoinedChatRoomEventArgs(chatRoom, userInfo));
        }

        public void OnUserLeftRoom(string chatRoomName, Chat.Arguments.UserInfo userInfo)
        {
            var chatRoom = ChatRooms.FirstOrDefault(cr => cr.Name == chatRoomName);
            if (chatRoom == null)
                return;
            // The user is removed by nick only; the rest of the UserInfo is only passed on in the
            // event.
            chatRoom.RemoveUser(userInfo.Nick);

            if (UserLeftChatRoom != null)
                UserLeftChatRoom(this, new UserLeftChatRoomEventArgs(chatRoom, userInfo));
        }

        /// <summary>
        /// Called when this client itself joins. The room's user list is replaced with the server's
        /// full array, and the room is marked joined before the event, so handlers see the new
        /// state.
        /// </summary>
        public void OnJoinedRoom(string chatRoomName, Chat.Arguments.UserInfo[] users)
        {
            var chatRoom = ChatRooms.FirstOrDefault(cr => cr.Name == chatRoomName);
            if (chatRoom == null)
                return;
            chatRoom.Users.ClearAll();

            for (int i = 0; i < users.Length; i++)
            {
                var user = users[i];
                chatRoom.Users[user.Nick] = user;
            }
            // This flag is what OnLeftRoom clears; the users and messages gathered here stay in
            // the room after leaving.
            chatRoom.IsUserConnected = true;

            if (JoinedChatRoom != null)
                JoinedChatRoom(this, new JoinedChatRoomEventArgs(chatRoom));
        }

        public void OnLeftRoom(string chatRoomName)
        {
            var chatRoom = ChatRooms.FirstOrDefault(cr => cr.Name == chatRoomName);
            if (chatRoom == null)
                return;
            // Only the joined flag changes. Stored users and queued messages remain until a later
            // OnJoinedRoom or GetUserList replaces the users.
            chatRoom.IsUserConnected = false;

            if (LeftChatRoom != null)
                LeftChatRoom(this, new LeftChatRoomEventArgs(chatRoom));
        }

        public void OnUserBroadcastPlayer(string nick, string player)
        {
            if (UserBroadcastPlayer != null)
                UserBroadcastPlayer(this, new UserBroadcastPlayerEventArgs(nick, player));
        }

        public void OnUserBroadcastPlayers(UserPlayers userPlayers)
        {
            if (UserBroadcastPlayers != null)
                UserBroadcastPlayers(this, new UserBroadcastPlayersEventArgs(userPlayers));
        }

        public void OnHunterMessage(HunterChatMessage message)
        {
            if (HunterChatMessageReceived != null)
                HunterChatMessageReceived(this, new HunterChatMessageReceivedEventArgs(message));
        }

        #endregion

        #region Event

        public event EventHandler<GetUserListEventArgs> UserListReceived;

        public event EventHandler<GetRoomListEventArgs> RoomListReceived;

        public event EventHandler<UserConnectedEventArgs> UserConnected;

        public event EventHandler<UserDisconnectedEventArgs> UserDisconnected;

        public event EventHandler<ChatRoomMessageReceivedEventArgs> ChatRoomMessageReceived;

        public event EventHandler<NewChatRoomArgs> NewChatRoom;

        /// <summary>
        /// Carries the room together with the user items read back from it after the update, not
        /// the raw array from the server.
        /// </summary>
        public class GetUserListEventArgs : EventArgs
        {
            public ClientChatRoom ChatRoom { get; private set; }
            public IList<UserInfo> Users { get; private set; }

            public GetUserListEventArgs(ClientChatRoom chatRoom, IList<UserInfo> users)
            {
                ChatRoom = chatRoom;
                Users = users;
            }
        }

        public class GetRoomListEventArgs : EventArgs
        {
            public List<ClientChatRoom> ChatRooms { get; private set; }

            public GetRoomListEventArgs(List<ClientChatRoom> chatRooms)
            {
                ChatRooms = chatRooms;
            }
        }

        public class UserConnectedEventArgs : EventArgs
        {
            public UserInfo User { get; private set; }

            public UserConnectedEventArgs(UserInfo user)
            {
                User = user;
            }
        }

        public class UserDisconnectedEventArgs : EventArgs
        {
            public string Nick { get; private set; }

            public UserDisconnectedEventArgs(string nick)
            {
                Nick = nick;
            }
        }

        public class ChatRoomMessageReceivedEventArgs : EventArgs
        {
            public ClientChatRoom ChatRoom { get; private set; }
            public ChatMessage Message { get; private set; }

            public ChatRoomMessageReceivedEventArgs(ClientChatRoom chatRoom, ChatMessage message)
            {
                ChatRoom = chatRoom;
                Message = message;
            }
        }

        public class NewChatRoomArgs : EventArgs
        {
            public ClientChatRoom ChatRoom { get; private set; }

            public NewChatRoomArgs(ClientChatRoom chatRoom)
            {
                ChatRoom = chatRoom;
            }
        }

        public event EventHandler<UserJoinedChatRoomEventArgs> UserJoinedChatRoom;
        public event EventHandler<JoinedChatRoomEventArgs> JoinedChatRoom;
        public event EventHandler<UserLeftChatRoomEventArgs> UserLeftChatRoom;
        public event EventHandler<LeftChatRoomEventArgs> LeftChatRoom;

        public class UserJoinedChatRoomEventArgs : EventArgs
        {
            public ClientChatRoom ChatRoom { get; private set; }
            public UserInfo User { get; private set; }

            public UserJoinedChatRoomEventArgs(ClientChatRoom chatRoom, UserInfo user)
            {
                ChatRoom = chatRoom;
                User = user;
            }
        }

        public class JoinedChatRoomEventArgs : EventArgs
        {
            public ClientChatRoom ChatRoom { get; private set; }

            public JoinedChatRoomEventArgs(ClientChatRoom chatRoom)
            {
                ChatRoom = chatRoom;
            }
        }

        public class UserLeftChatRoomEventArgs : EventArgs
        {
            public ClientChatRoom ChatRoom { get; private set; }
            public UserInfo User { get; private set; }

            public UserLeftChatRoomEventArgs(ClientChatRoom chatRoom, UserInfo user)
            {
                ChatRoom = chatRoom;
                User = user;
            }
        }

        public class LeftChatRoomEventArgs : EventArgs
        {
            public ClientChatRoom ChatRoom { get; private set; }

            public LeftChatRoomEventArgs(ClientChatRoom chatRoom)
            {
                ChatRoom = chatRoom;
            }
        }

        public event EventHandler<PrivateMessageReceivedEventArgs> PrivateMessageReceived;

        public class PrivateMessageReceivedEventArgs : EventArgs
        {
            public ChatMessage Message { get; private set; }

            public PrivateMessageReceivedEventArgs(ChatMessage message)
            {
                Message = message;
            }
        }

        public event EventHandler<UserBroadcastPlayerEventArgs> UserBroadcastPlayer;

        public class UserBroadcastPlayerEventArgs : EventArgs
        {
            public string User { get; set; }
            public string Player { get; set; }

            public UserBroadcastPlayerEventArgs(string user, string player)
            {
                User = user;
                Player = player;
            }
        }

        public event EventHandler<UserBroadcastPlayersEventArgs> UserBroadcastPlayers;

        public class UserBroadcastPlayersEventArgs : EventArgs
        {
            public UserPlayers UserPlayers { get; private set; }

            public UserBroadcastPlayersEventArgs(UserPlayers userPlayers)
            {
                UserPlayers = userPlayers;
            }
        }

        /// <summary>
        /// LoggedIn follows a login call that did not throw, and LoggedOut follows any
        /// disconnection reported by the Scs client.
        /// </summary>
        public event EventHandler LoggedOut;
        public event EventHandler LoggedIn;

        public event EventHandler<ErrorEventArgs> Error;
        /// <summary>
        /// Raised only from ScsClient_Connected when the login call throws.
        /// </summary>
        public event EventHandler<ErrorEventArgs> LoginError;

        /// <summary>
        /// The string is a message ready to show, not an exception object.
        /// </summary>
        public class ErrorEventArgs : EventArgs
        {
            public string Error { get; private set; }

            public ErrorEventArgs(string error)
            {
                Error = error;
            }
        }

        public event EventHandler<HunterChatMessageReceivedEventArgs> HunterChatMessageReceived;

        public class HunterChatMessageReceivedEventArgs : EventArgs
        {
            public HunterChatMessage Message { get; private set; }

            public HunterChatMessageReceivedEventArgs(HunterChatMessage message)
            {
                Message = message;
            }
        }

        #endregion

        #region Methods

        /// <summary>
        /// Disconnect first closes any live connection, so a second Connect replaces the old
        /// client. The handlers are attached before Connect so the Connected event is not missed,
        /// and the login happens inside that handler.
        /// </summary>
        public void Connect()
        {
            Disconnect();
            _scsClient = ScsServiceClientBuilder.CreateClient<IChatService>(new ScsTcpEndPoint(ServerAddress, ServerPort), this);
            _scsClient.Connected += ScsClient_Connected;
            _scsClient.Disconnected += ScsClient_Disconnected;
            _scsClient.Connect();
        }

        public void Disconnect()
        {
            // Only a client in the Connected state is closed and dropped; in any other state the
            // field is left as it is.
            if (_scsClient != null && _scsClient.CommunicationState == Hik.Communication.Scs.Communication.CommunicationStates.Connected)
            {
                // Errors while closing are swallowed so a disconnect never throws to the caller.
                try { _scsClient.Disconnect(); }
                catch { }
                _scsClient = null;
            }
        }

        /// <summary>
        /// Fires whenever the Scs client reports the connection closed, whatever started it.
        /// </summary>
        private void ScsClient_Disconnected(object sender, EventArgs e)
        {
            if (LoggedOut != null)
                LoggedOut(this, EventArgs.Empty);
        }

        private void ScsClient_Connected(object sender, EventArgs e)
        {
            try
            {
                // Login is sent as soon as the transport connects, so the server sees CurrentUser
                // as set at that moment.
                _scsClient.ServiceProxy.Login(CurrentUser);
                if (LoggedIn != null)
                    LoggedIn(this, EventArgs.Empty);
            }
            catch (ScsRemoteException ex)
            {
                // Disconnect runs before LoginError, so a still-connected client is closed and
                // dropped before handlers see the error.
                Disconnect();
                if (LoginError != null)
                    LoginError(this, new ErrorEventArgs(ex.InnerException != null ? ex.InnerException.Message : ex.Message));
            }
            catch (Exception)
            {
                Disconnect();
                if (LoginError != null)
                    LoginError(this, new ErrorEventArgs("Can not login to server. Please try again later."));
            }
        }

        /// <summary>
        /// This and the other forwarding methods below add no checks of their own. Each needs a
        /// client from Connect, because a null _scsClient makes the call throw.
        /// </summary>
        public void SendMessageToRoom(string chatRoomName, ChatMessage message)
        {
            _scsClient.ServiceProxy.SendMessageToRoom(chatRoomName, message);
        }

        public void ChangeStatus(UserStatus newStatus)
        {
            _scsClient.ServiceProxy.ChangeStatus(newStatus);
        }

        public void SendPrivateMessage(string nick, ChatMessage message)
        {
            _scsClient.ServiceProxy.SendPrivateMessage(nick, message);
        }

        public void CreateChatRoom(Chat.Arguments.ChatRoom newRoom, string password)
        {
            _scsClient.ServiceProxy.CreateChatRoom(newRoom, password);
        }

        public void JoinChatRoom(string chatRoomName, string password)
        {
            _scsClient.ServiceProxy.JoinChatRoom(chatRoomName, password);
        }

        public void LeaveChatRoom(string chatRoomName)
        {
            // The active room is cleared before the request is sent. The local room's joined flag
            // changes only when the server calls OnLeftRoom.
            ActiveRoomName = null;
            _scsClient.ServiceProxy.LeaveChatRoom(chatRoomName);
        }

        /// <summary>
        /// Players go only to a chosen room other than Global Chat, tagged with the own nick.
        /// Example: ActiveRoomName "Hunters" and players ["a","b"] send ("Hunters", {Nick =
        /// CurrentUser.Nick, Players = ["a","b"]}). A null room or Global Chat throws instead.
        /// </summary>
        public void BroadcastPlayers(string[] players)
        {
            if (ActiveRoomName != null)
            {
                if (ActiveRoomName != "Global Chat")
                    _scsClient.ServiceProxy.BroadcastPlayers(ActiveRoomName, new UserPlayers() { Nick = CurrentUser.Nick, Players = players });
                else
                    throw new Exception("Can't broadcast players to everyone! Select a Chat Room different from Global Chat");
            }
            else
            {
                throw new Exception("No Active Room");
            }
        }

        public void SendHunterMessage(HunterChatMessage message)
        {
            _scsClient.ServiceProxy.SendHunterMessage(message);
        }

        public void LogDebug(string message, params object[] args)
        {
            // Goes to the "Chat" logger. It reaches debugChat.log only if debug was enabled at
            // construction, because that rule is added only then.
            _logger.Debug(message, args);
        }

        public void LogError(string message, Exception ex, params object[] args)
        {
            // Without an exception, NLog applies the args itself. With one, the message is
            // formatted first, because ErrorException takes a finished string.
            if (ex == null)
                _logger.Error(message, args);
            else
                _logger.ErrorException(string.Format(message, args), ex);
        }

        public void LogChatRoomMessage(string chatRoom, string userName, string message, params object[] args)
        {
            // Formatting runs only when args are given, so text with braces but no args is logged
            // as is. The two properties feed the per-room file name and the user column.
            LogEventInfo eventInfo = new LogEventInfo(LogLevel.Debug, "ChatRooms", args.Length == 0 ? message : string.Format(message, args));
            eventInfo.Properties["ChatRoom"] = chatRoom;
            eventInfo.Properties["User"] = userName;

            // Example: room "Hunters", user "bob" and text "hi" append a row of date, bob and hi
            // to ChatRooms/Hunters_ followed by the short date and .log under DataFolder.
            _chatRoomsLogger.Log(eventInfo);
        }

        /// <summary>
        /// Both loggers are null until InitNLog runs at the end of the constructor.
        /// </summary>
        private Logger _logger = null;
        private Logger _chatRoomsLogger = null;

        /// <summary>
        /// Targets and rules are added to the process-wide NLog configuration rather than replacing
        /// it, so existing settings are kept; an empty configuration is created only if none
        /// exists. The debug and error files roll over daily, with date numbering and at most three
        /// archives each.
        /// </summary>
        private void InitNLog(bool enableDebug)
        {
            string baseFolder = DataFolder;

            if (LogManager.Configuration == null)
                LogManager.Configuration = new LoggingConfiguration();

            var debugTarget = new FileTarget
            {
                FileName = baseFolder + "/debugChat.log",
                KeepFileOpen = true,
                ConcurrentWrites = true,
                ArchiveNumbering = ArchiveNumberingMode.Date,
                MaxArchiveFiles = 3,
                CreateDirs = true,
                ArchiveEvery = FileArchivePeriod.Day,
                ArchiveFileName = baseFolder + "/debugChat.{#}.txt",
                Layout = new SimpleLayout("${longdate}|${level:uppercase=true}|${message}|${onexception:${newline}${exception:format=tostring}}")
            };
            LogManager.Configuration.AddTarget("debugChat", debugTarget);

            var errorTarget = new FileTarget
            {
                FileName = baseFolder + "/errorChat.log",
                KeepFileOpen = true,
                ConcurrentWrites = true,
                ArchiveNumbering = ArchiveNumberingMode.Date,
                MaxArchiveFiles = 3,
                CreateDirs = true,
                ArchiveEvery = FileArchivePeriod.Day,
                ArchiveFileName = baseFolder + "/errorChat.{#}.txt",
                Layout = new SimpleLayout("${longdate}|${level:uppercase=true}|${message}|${onexception:${newline}${exception:format=tostring}}")
            };
            LogManager.Configuration.AddTarget("errorsChat", errorTarget);

            // A rule's level is a minimum, so with debug enabled debugChat.log also receives
            // errors.
            if (enableDebug)
                LogManager.Configuration.LoggingRules.Add(new LoggingRule("Chat", LogLevel.Debug, debugTarget));
            // This rule is always added, so errors reach errorChat.log whether or not debug is on.
            LogManager.Configuration.LoggingRules.Add(new LoggingRule("Chat", LogLevel.Error, errorTarget));

            // Three CSV columns: timestamp, the User event property and the message text.
            var chatRoomLayout = new CsvLayout();
            chatRoomLayout.Columns.Add(new CsvColumn("date", "${longdate}"));
            chatRoomLayout.Columns.Add(new CsvColumn("user", "${event-context:item=User}"));
            chatRoomLayout.Columns.Add(new CsvColumn("message", "${message}"));

            // The path takes the room from the event's ChatRoom property, giving one file per room
            // per day, and CreateDirs makes the ChatRooms subfolder on first write.
            var chatRoomsTarget = new FileTarget
            {
                FileName = baseFolder + "/ChatRooms/${event-context:item=ChatRoom}_${shortdate}.log",
                KeepFileOpen = true,
                ConcurrentWrites = true,
                CreateDirs = true,
                Layout = chatRoomLayout
            };
            LogManager.Configuration.AddTarget("chatRooms", chatRoomsTarget);
            LogManager.Configuration.LoggingRules.Add(new LoggingRule("ChatRooms", LogLevel.Debug, chatRoomsTarget));
            _chatRoomsLogger = LogManager.GetLogger("ChatRooms");

            // This applies the rules added above to loggers obtained before they existed,
            // including _chatRoomsLogger fetched just above.
            LogManager.ReconfigExistingLoggers();

            _logger = LogManager.GetLogger("Chat");
            // This marker reaches a file only through the rules above, so with debug off it is not
            // written.
            _logger.Debug("------ HUNTERCOIN ME - CLIENT INITIATED ------");
        }

        #endregion
    }
}

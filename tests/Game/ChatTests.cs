using System;
using System.Collections.Concurrent;
using System.IO;
using System.Linq;
using System.Reflection;
using HuntercoinME.ClientServer.Chat.Arguments;
using HuntercoinME.ClientServer.Client;
using HuntercoinNetGame.Entity;
using Newtonsoft.Json.Linq;
using Xunit;

namespace Tests.Game
{
    /// <summary>
    /// Chat in the game: the browser interface's ChatClient against the chat server stand-in, the
    /// page's chat methods called as the page calls them, and another user beside the game.
    /// </summary>
    [Collection("Game")]
    public class ChatTests
    {
        private const string Send = "-1916524408";
        private const string CreateRoom = "-1916524358";
        private const string JoinRoom = "-1916524729";
        private const string LeaveRoom = "-1916524718";
        private const string OpenRoom = "-1916524674";

        private static readonly string DefaultRoom = StringTable.Get(-1916521430);

        private readonly GameFixture f;

        public ChatTests(GameFixture f)
        {
            this.f = f;
            f.SignIn();
            // Tests start only once the game's client is connected to the default room.
            f.WaitFor(() => this.Room(DefaultRoom)?.IsUserConnected == true, "the default chat room");
        }

        private ChatClient Chat => this.f.Browser.GetChatClient();

        [Fact]
        public void ChatSignsInAndCarriesRoomAndPrivateMessages()
        {
            Assert.Equal(GameFixture.Account, this.Chat.CurrentUser.Nick);
            using (var bob = new ChatPeer(this.f, "bob"))
            {
                Assert.True(this.f.Call(CreateRoom, "vault", "key").IsNull);
                Assert.True(ChatPeer.Next(bob.NewRooms).HasPassword);
                this.f.Call(JoinRoom, "vault", "key");
                bob.Client.JoinChatRoom("vault", "key");

                int mark = this.f.ScriptMark();
                bob.Client.SendMessageToRoom("vault", new ChatMessage("meet at {3,4}"));
                this.f.WaitForScript(mark, "\"sender\":\"bob\"", "meet at {3,4}", "\"room\":\"vault\"");
                // Clearing the last message time keeps the rate limit from refusing the send
                // below.
                this.f.OnUi(() => this.f.Browser.SetLastMessageTime(DateTime.MinValue));
                Assert.True((bool)this.f.Call(Send, "vault", "on my way"));
                // The peer skips its own room messages, so the next one taken is the game's.
                Assert.Equal("on my way", ChatPeer.Next(bob.RoomMessages).MessageText);

                bob.Client.SendPrivateMessage(GameFixture.Account, new ChatMessage(StringTable.Get(-1916521097)));
                string[] own = this.f.OnUi(() => this.f.Status.MyTroopsManager.GetUserPlayers().Select(p => p.Player.Name).ToArray());
                // The game answers the private message with a JSON array whose "hunter" fields
                // list its own players' names in order.
                Assert.Equal(own, JArray.Parse(ChatPeer.Next(bob.Private).MessageText).Select(p => (string)p["hunter"]));

                this.f.Call(LeaveRoom, "vault");
                Assert.Equal(GameFixture.Account, ChatPeer.Next(bob.Leaves).Nick);
            }
        }

        [Fact]
        public void HunterChatMessagesTravelAndBecomeALabelOverTheHunter()
        {
            using (var ann = new ChatPeer(this.f, "ann"))
            {
                // A behaviour makes an own hunter speak through the behaviour service.
                string own = this.f.OnUi(() =>
                {
                    // The full hunter name is "player.hunter", the form FindHunter and the chat
                    // use.
                    UserPlayer player = this.f.Status.MyTroopsManager.GetUserPlayers()[0];
                    return player.Player.Name + "." + player.UserHunters[0].Hunter.Name;
                });
                this.f.OnUi(() => this.f.Status.BotManager.SendHunterChatMessage(own, "follow me"));
                HunterChatMessage said = ChatPeer.Next(ann.Speech);
                Assert.Equal(own, said.HunterName);
                Assert.Equal("follow me", said.MessageText);

                // Another user's hunter speaks: the label page is asked to paint it, and what it
                // painted is placed over that hunter's cell.
                Hunter ruby = this.f.OnUi(() => this.f.Status.FindHunter("Ruby.1"));
                int mark = this.f.ScriptMark();
                ann.Client.SendHunterMessage(new HunterChatMessage("Ruby.1", "boo"));
                this.f.WaitFor(() => this.f.ScriptsSince(mark).Contains(StringTable.Get(-1916531122)), "the label script");
                // The label is placed asynchronously, so the cell's overlays are polled until one
                // names Ruby.1.
                this.f.WaitFor(() => this.f.Game.MapController.GetMap().GetCell(ruby.x, ruby.y).GetOverlays().Any(o => o.GetHunterName() == ruby.FullName), "the label over the hunter");
            }

            // What the page painted is cut to its opaque pixels: here a 2 x 2 square.
            byte[] pixels = new byte[4 * 4 * 4];
            foreach (int pixel in new[] { 5, 6, 9, 10 })
            {
                pixels[pixel * 4 + 3] = 255;
            }
            // CropTexture is private and reached by reflection, so renaming it breaks this test
            // only at run time.
            MethodInfo crop = typeof(GameBrowserForm).GetMethod("CropTexture", BindingFlags.NonPublic | BindingFlags.Instance);
            // Runs on the UI thread because it creates a texture.
            Microsoft.Xna.Framework.Graphics.Texture2D label = this.f.OnUi(() => (Microsoft.Xna.Framework.Graphics.Texture2D)crop.Invoke(this.f.Browser, new object[] { pixels, 4, 4 }));
            Assert.Equal(new[] { 2, 2 }, new[] { label.Width, label.Height });
        }

        [Fact]
        public void PlayersAreBroadcastBothWaysInTheActiveRoom()
        {
            using (var cid = new ChatPeer(this.f, "cid", DefaultRoom))
            {
                // The default room is opened first, so the console command's broadcast goes to it
                // and reaches cid.
                this.f.Call(OpenRoom, DefaultRoom);
                ConsoleTests.Run(this.f, StringTable.Get(-1916512839), StringTable.Get(-1916514694));
                string[] own = this.f.OnUi(() => this.f.Status.OwnPlayers.Select(p => p.Name).ToArray());
                Assert.Equal(own, ChatPeer.Next(cid.Players).Players);

                int mark = this.f.ScriptMark();
                // The active room is set before broadcasting, so the players go to the room the
                // game is in.
                cid.Client.ActiveRoomName = DefaultRoom;
                cid.Client.BroadcastPlayers(new[] { "Ruby" });
                this.f.WaitForScript(mark, "\"id\":\"cid\"", "\"hasAccount\":true");
                // Copied with ToList on the UI thread, so the list is not enumerated while the
                // game changes it.
                Assert.Contains(this.f.OnUi(() => this.f.Status.GameStatus.FriendlyPlayersDetails.ToList()), d => d.User == "cid" && d.PlayerName == "Ruby");
            }
        }

        [Fact]
        public void WrongRoomPasswordAnswersTheServersReasonAndKeepsNoPassword()
        {
            this.f.Call(CreateRoom, "locked", "right");
            this.f.WaitFor(() => this.Room("locked") != null, "the new room");

            Assert.Equal("locked", (string)this.f.Call(JoinRoom, "locked", "wrong"));
            // A refused join keeps no password for the room.
            Assert.Null(this.Room("locked").Password);
            this.f.Call(JoinRoom, "locked", "right");
            this.f.WaitFor(() => this.Room("locked").IsUserConnected, "the joined room");
            Assert.Equal("right", this.Room("locked").Password);
        }

        [Fact]
        public void CreatingAnExistingRoomAnswersTheError()
        {
            Assert.Equal(StringTable.Get(-1916522453), (string)this.f.Call(CreateRoom, DefaultRoom, string.Empty));
        }

        [Fact]
        public void MessageWithinTheRateLimitIsRefusedWithANotice()
        {
            // A last message time of now puts the next send inside the rate limit.
            this.f.OnUi(() => this.f.Browser.SetLastMessageTime(DateTime.Now));
            int mark = this.f.ScriptMark();

            Assert.False((bool)this.f.Call(Send, DefaultRoom, "too soon"));
            this.f.WaitForScript(mark, StringTable.Get(-1916522413));
        }

        [Fact]
        public void UserListFromTheServerIsPushedToThePage()
        {
            using (var dee = new ChatPeer(this.f, "dee", DefaultRoom))
            {
                int mark = this.f.ScriptMark();
                dee.Client.ChangeStatus(UserStatus.Online);
                this.f.WaitForScript(mark, StringTable.Get(-1916530895) + ".addRoom(", "\"nick\":\"dee\"");
            }
        }

        [Fact]
        public void ReconnectingRejoinsTheRoomsWithTheirPasswords()
        {
            this.f.Call(CreateRoom, "den", "pw");
            this.f.WaitFor(() => this.Room("den") != null, "the new room");
            this.f.Call(JoinRoom, "den", "pw");
            this.f.WaitFor(() => this.Room("den").IsUserConnected, "the joined room");
            this.f.Call(OpenRoom, "den");
            using (var eve = new ChatPeer(this.f, "eve", DefaultRoom))
            {
                eve.Client.JoinChatRoom("den", "pw");

                // Connecting again while connected stands in for a reconnect, which must rejoin
                // every room the client was in.
                this.Chat.Connect();

                // The two joins may arrive in either order, so both lists are sorted before
                // comparing.
                string[] rejoined = { ChatPeer.Next(eve.Joins).Room, ChatPeer.Next(eve.Joins).Room };
                Assert.Equal(new[] { "den", DefaultRoom }.OrderBy(r => r), rejoined.OrderBy(r => r));
            }
        }

        private ClientChatRoom Room(string name)
        {
            return this.Chat.ChatRooms.FirstOrDefault(r => r.Name == name);
        }
    }

    /// <summary>Another chat user beside the game: a ChatClient signed in to the chat server stand-in.</summary>
    internal sealed class ChatPeer : IDisposable
    {
        public readonly ChatClient Client;
        public readonly BlockingCollection<ClientChatRoom> NewRooms = new BlockingCollection<ClientChatRoom>();
        public readonly BlockingCollection<ChatMessage> RoomMessages = new BlockingCollection<ChatMessage>();
        public readonly BlockingCollection<ChatMessage> Private = new BlockingCollection<ChatMessage>();
        public readonly BlockingCollection<(string Room, string Nick)> Joins = new BlockingCollection<(string, string)>();
        public readonly BlockingCollection<UserInfo> Leaves = new BlockingCollection<UserInfo>();
        public readonly BlockingCollection<UserPlayers> Players = new BlockingCollection<UserPlayers>();
        public readonly BlockingCollection<HunterChatMessage> Speech = new BlockingCollection<HunterChatMessage>();

        public ChatPeer(GameFixture f, string nick, params string[] rooms)
        {
            // Each nick gets its own folder under temp, so peers never share files.
            this.Client = new ChatClient("127.0.0.1", f.ChatPort, Path.Combine(Path.GetTempPath(), "chat-peers", nick), false) { CurrentUser = new UserInfo { Nick = nick, Status = UserStatus.Online } };
            this.Client.NewChatRoom += (s, e) => this.NewRooms.Add(e.ChatRoom);
            this.Client.ChatRoomMessageReceived += (s, e) =>
            {
                // The peer's own room messages are dropped, so only others' messages are queued.
                if (e.Message.Sender != nick)
                {
                    this.RoomMessages.Add(e.Message);
                }
            };
            this.Client.PrivateMessageReceived += (s, e) => this.Private.Add(e.Message);
            this.Client.UserJoinedChatRoom += (s, e) => this.Joins.Add((e.ChatRoom.Name, e.User.Nick));
            this.Client.UserLeftChatRoom += (s, e) => this.Leaves.Add(e.User);
            this.Client.UserBroadcastPlayers += (s, e) => this.Players.Add(e.UserPlayers);
            this.Client.HunterChatMessageReceived += (s, e) => this.Speech.Add(e.Message);
            // Connected before joining, because joining needs the connection.
            this.Client.Connect();
            foreach (string room in rooms)
            {
                this.Client.JoinChatRoom(room, null);
            }
        }

        public static T Next<T>(BlockingCollection<T> seen)
        {
            T item;
            // The assert message names the awaited type, which tells a missed join from a missed
            // message.
            Assert.True(seen.TryTake(out item, GameFixture.Timeout), "no " + typeof(T).Name + " in time");
            return item;
        }

        public void Dispose()
        {
            this.Client.Disconnect();
        }
    }
}

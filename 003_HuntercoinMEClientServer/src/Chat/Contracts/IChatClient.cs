using System.Collections.Generic;
using HuntercoinME.ClientServer.Chat.Arguments;

namespace HuntercoinME.ClientServer.Chat.Contracts
{
    /// <summary>
    /// The chat client, called back by the server.
    /// </summary>
    public interface IChatClient
    {
        void Initialize(UserInfo currentUser);

        void GetUserList(string chatRoomName, UserInfo[] users);

        void GetRoomList(List<ChatRoom> chatRooms);

        void OnMessageToRoom(string chatRoom, ChatMessage message);

        void OnPrivateMessage(ChatMessage message);

        void OnUserLogin(UserInfo userInfo);

        void OnUserLogout(string nick);

        void OnUserStatusChange(string nick, UserStatus newStatus);

        /// <summary>
        /// The only callback here that returns a value to the server.
        /// </summary>
        bool OnPing();

        void OnNewChatRoom(ChatRoom chatRoom);

        void OnUserJoinedRoom(string chatRoomName, UserInfo userInfo);

        void OnUserLeftRoom(string chatRoomName, UserInfo userInfo);

        void OnJoinedRoom(string chatRoomName, UserInfo[] users);

        void OnLeftRoom(string chatRoomName);

        /// <summary>
        /// One player for one nick; OnUserBroadcastPlayers below carries a nick's whole set in
        /// UserPlayers.
        /// </summary>
        void OnUserBroadcastPlayer(string nick, string player);

        void OnUserBroadcastPlayers(UserPlayers userPlayers);

        void OnHunterMessage(HunterChatMessage message);
    }
}

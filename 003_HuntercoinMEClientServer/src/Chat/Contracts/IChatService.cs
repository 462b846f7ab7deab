using HuntercoinME.ClientServer.Chat.Arguments;

namespace HuntercoinME.ClientServer.Chat.Contracts
{
    /// <summary>
    /// The chat server, called by the client.
    /// </summary>
    public interface IChatService
    {
        void Login(UserInfo userInfo);

        void SendMessageToRoom(string chatRoomName, ChatMessage message);

        /// <summary>
        /// Applies to the calling user; no nick is passed.
        /// </summary>
        void ChangeStatus(UserStatus newStatus);

        void SendPrivateMessage(string nick, ChatMessage message);

        /// <summary>
        /// Creating and joining a room both carry a password.
        /// </summary>
        void CreateChatRoom(ChatRoom newRoom, string password);

        void JoinChatRoom(string chatRoomName, string password);

        void LeaveChatRoom(string chatRoomName);

        void BroadcastPlayers(string chatRoomName, UserPlayers userPlayers);

        void SendHunterMessage(HunterChatMessage message);
    }
}

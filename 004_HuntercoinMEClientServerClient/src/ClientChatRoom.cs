/*
 * Extends a chat room with client-side state: a thread-safe user list keyed by nick, a message
 * history capped at 100 entries, a password and a connected flag. The room-copying constructor
 * takes name, description and password flag from a plain ChatRoom. SetStatuses then carries the
 * old instance's state over, and ToChatRoom converts back.
 */
using System.Collections.Generic;
using Hik.Collections;
using HuntercoinME.ClientServer.Chat.Arguments;
using HuntercoinME.ClientServer.Client.Collections;

namespace HuntercoinME.ClientServer.Client
{
  public class ClientChatRoom : ChatRoom
  {
    private const int MAX_STORED_MESSAGE = 100;

    public ThreadSafeSortedList<string, UserInfo> Users { get; private set; }

    public FixedSizeConcurrentQueue<ClientChatMessage> Messages { get; private set; }

    public string Password { get; set; }

    public bool IsUserConnected { get; set; }

    /// <summary>
    /// Computed from the user list, so assigned values are ignored.
    /// </summary>
    public override int UsersCount
    {
      get
      {
        return Users.Count;
      }
      set
      {
      }
    }

    public ClientChatRoom()
    {
      Users = new ThreadSafeSortedList<string, UserInfo>();
      Messages = new FixedSizeConcurrentQueue<ClientChatMessage>(MAX_STORED_MESSAGE);
    }

    public ClientChatRoom(ChatRoom room)
      : this()
    {
      Description = room.Description;
      Name = room.Name;
      HasPassword = room.HasPassword;
      IsUserConnected = false;
    }

    public void AddUser(UserInfo user)
    {
      // Indexer assignment adds or replaces, so a repeated nick overwrites the earlier entry.
      Users[user.Nick] = user;
    }

    public bool RemoveUser(string userNick)
    {
      return Users.Remove(userNick);
    }

    public List<UserInfo> GetUsers()
    {
      return Users.GetAllItems();
    }

    public ChatRoom ToChatRoom()
    {
      return new ChatRoom { Name = Name, Description = Description, HasPassword = HasPassword, UsersCount = UsersCount };
    }

    public void SetStatuses(ClientChatRoom oldInstance)
    {
      IsUserConnected = oldInstance.IsUserConnected;
      Password = oldInstance.Password;
      // Assigns the same queue object rather than copying it, so the stored history is kept when a
      // room instance is replaced.
      Messages = oldInstance.Messages;
    }
  }
}

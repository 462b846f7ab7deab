/*
 * Pairs a chat message with a date so the client can keep a timestamped record of it.
 */
using System;
using HuntercoinME.ClientServer.Chat.Arguments;

namespace HuntercoinME.ClientServer.Client
{
  public class ClientChatMessage
  {
    public DateTime Date { get; set; }

    public ChatMessage Message { get; set; }
    
    public ClientChatMessage(DateTime date, ChatMessage message)
    {
      Date = date;
      Message = message;
    }
  }
}

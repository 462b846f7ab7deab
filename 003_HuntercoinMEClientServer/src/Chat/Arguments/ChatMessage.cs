using System;

namespace HuntercoinME.ClientServer.Chat.Arguments
{
    /// <summary>
    /// A room or private message; the server fills in the sender.
    /// </summary>
    [Serializable]
    public class ChatMessage
    {
        public string Sender { get; set; }

        public string MessageText { get; set; }

        public ChatMessage(string messageText)
        {
            MessageText = messageText;
        }
    }
}

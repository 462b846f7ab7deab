using System;

namespace HuntercoinME.ClientServer.Chat.Arguments
{
    /// <summary>
    /// A text said by a hunter, shown as a label over it.
    /// </summary>
    [Serializable]
    public class HunterChatMessage
    {
        public string HunterName { get; set; }

        public string MessageText { get; set; }

        public HunterChatMessage(string hunterName, string messageText)
        {
            HunterName = hunterName;
            MessageText = messageText;
        }
    }
}

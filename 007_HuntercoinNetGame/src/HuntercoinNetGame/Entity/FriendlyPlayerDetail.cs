/*
 * Pairs a user with one player name; the constructor sets both, and they stay freely settable
 * afterwards.
 */
namespace HuntercoinNetGame.Entity
{
    public class FriendlyPlayerDetail
    {
        public FriendlyPlayerDetail(string user, string playerName)
        {
            this.User = user;
            this.PlayerName = playerName;
        }

        public string User { get; set; }
        
        public string PlayerName { get; set; }
    }
    
}

/*
 * Groups the user's own player with its hunters, the names of its dead hunters and a queue of map
 * updates; both lists start empty and both flags start true.
 */
namespace HuntercoinNetGame.Entity
{
    using System.Collections.Generic;

    public class UserPlayer
    {
        public UserPlayer(Player player)
        {
            this.Player = player;
            this.UserHunters = new List<UserHunter>();
            this.DeadUserHuntersNames = new List<string>();
            // player must be non-null, and the queue takes its name only here, so assigning
            // another Player later leaves the queue's name unchanged.
            this.QueuedUpdates = new MapItemCollection(player.Name);
            this.ShowPath = true;
            this.IsNew = true;
        }

        public Player Player { get; set; }

        public List<UserHunter> UserHunters { get; set; }

        public MapItemCollection QueuedUpdates { get; private set; }

        public bool ShowPath { get; set; }

        public bool IsNew { get; set; }

        public List<string> DeadUserHuntersNames { get; private set; }
    }
}

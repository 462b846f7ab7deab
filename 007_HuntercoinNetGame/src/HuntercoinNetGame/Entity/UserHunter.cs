/*
 * Wraps one of the user's own hunters with path display settings, the distance in blocks to its
 * destination, a new flag and a count of nearby enemies.
 */
namespace HuntercoinNetGame.Entity
{
    using Microsoft.Xna.Framework;

    public class UserHunter
    {
        private const string PATH_PREFIX = "own_";
        private Hunter _Hunter;

        public UserHunter(Hunter hunter, bool showPath, Color pathColor)
        {
            this.Hunter = hunter;
            this.ShowPath = showPath;
            this.PathColor = pathColor;
            this.BlocksToDestination = 0;
            this.IsNew = true;
            this.EnemiesNear = 0;
        }

        public Hunter Hunter
        {
            get
            {
                return this._Hunter;
            }
            // Every assignment, including the one in the constructor, marks the hunter IsOwn, so
            // the value must not be null.
            set
            {
                this._Hunter = value;
                this._Hunter.IsOwn = true;
            }
        }

        public bool ShowPath { get; set; }

        public Color PathColor { get; set; }

        public int BlocksToDestination { get; set; }

        public bool IsNew { get; set; }

        public int EnemiesNear { get; set; }
    }
}

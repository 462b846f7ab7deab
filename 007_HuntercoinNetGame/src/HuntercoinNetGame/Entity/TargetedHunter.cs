/*
 * Tracks a hunter the user has targeted, with its path display settings, blocks to destination and
 * pending flags. UpdateHunterInstance swaps in a newer Hunter object while keeping those settings,
 * since the Hunter setter is private.
 */
namespace HuntercoinNetGame.Entity
{
    using Microsoft.Xna.Framework;

    public class TargetedHunter
    {
        public const string PATH_PREFIX = "target_";

        public TargetedHunter(Hunter hunter, bool showPath, Color pathColor)
        {
            this.Hunter = hunter;
            this.ShowPath = showPath;
            this.PathColor = pathColor;
            this.BlocksToDestination = 0;
            this.HasPending = false;
            this.PendingDestruct = false;
        }

        public void UpdateHunterInstance(Hunter hunter)
        {
            this.Hunter = hunter;
        }

        public Hunter Hunter { get; private set; }

        public bool ShowPath { get; set; }

        public Color PathColor { get; set; }

        public bool HasPending { get; set; }

        public bool PendingDestruct { get; set; }

        public int BlocksToDestination { get; set; }
    }
}

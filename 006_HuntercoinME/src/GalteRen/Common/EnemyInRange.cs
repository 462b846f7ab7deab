/*
 * Holds tracking data about another hunter near ours: its name, its current and next distance, and
 * the distance and destination copied from an earlier record through SetPreviousData. Destination
 * and the previous values can only be written inside the class.
 */
using System;
using HuntercoinME.Behaviour.SDK;
using HuntercoinME.Behaviour.SDK.Model;

namespace HuntercoinME.GalteRen.Common
{
    class EnemyInRange
    {
        public string HunterName { get; set; }
        public Int16 CurrentDistance { get; set; }
        public Int16 NextDistance { get; set; }
        public Int16? PreviousDistance { get; private set; }
        public Coordinate Destination { get; private set; }
        public Coordinate? PreviousDestination { get; private set; }

        /// <summary>
        /// A null earlier record clears both previous values, so callers can tell there is no
        /// earlier reading to compare against.
        /// </summary>
        public void SetPreviousData(EnemyInRange previousEnemyInRangeInstance)
        {
            if (previousEnemyInRangeInstance != null)
            {
                this.PreviousDistance = previousEnemyInRangeInstance.CurrentDistance;
                this.PreviousDestination = previousEnemyInRangeInstance.Destination;
            }
            else
            {
                this.PreviousDistance = null;
                this.PreviousDestination = null;
            }
        }
    }
}

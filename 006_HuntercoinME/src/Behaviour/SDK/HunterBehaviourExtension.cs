/*
 * Extension helpers that let a behaviour ask whether the hunter stands on a bank cell, or is
 * already walking toward a bank still worth reaching. Both read bank life from the current game
 * state, where a value above zero marks a bank cell.
 */
using HuntercoinME.Behaviour.SDK.Model;

namespace HuntercoinME.Behaviour.SDK
{
    public static class HunterBehaviourExtension
    {
        /// <summary>
        /// Scans the waypoints in order and returns the first bank whose remaining life covers both
        /// the straight distance and the computed path length. For example, a bank with life 6 at
        /// distance 4 but a path of 8 steps is skipped. On false the out value stays
        /// Coordinate.Null.
        /// </summary>
        public static bool IsGoingToValidBank(this HunterBehaviour behaviour, out Coordinate destinationBankCoordinate)
        {
            destinationBankCoordinate = Coordinate.Null;

            // A null waypoint list means there is no planned route, so the method falls through to
            // false.
            if (behaviour.AutomatedHunter.CurrentWaypoints != null)
            {
                for (int i = 0; i < behaviour.AutomatedHunter.CurrentWaypoints.Count; i++)
                {
                    var wayPoint = behaviour.AutomatedHunter.CurrentWaypoints[i];
                    var wayPointBankLife = behaviour.CurrentGameState.GetBankLife(wayPoint);

                    // It is the bank coordinate
                    if (wayPointBankLife > 0)
                    {
                        // And bank has more life than distance to it
                        if (wayPointBankLife >= behaviour.CurrentHunterPosition.Distance(wayPoint) // bank still have life?
                            && wayPointBankLife >= behaviour.GameBehaviourService.ComputePath(behaviour.CurrentHunterPosition, wayPoint).Length) // is it reachable?
                        {
                            destinationBankCoordinate = wayPoint;
                            return true;
                        }
                    }
                }
            }
            return false;
        }

        internal static bool IsInBank(this HunterBehaviour behaviour)
        {
            return behaviour.CurrentGameState.GetBankLife(behaviour.CurrentHunterPosition) > 0;
        }
    }
}

/*
 * Keeps an automated hunter trailing a chosen target hunter at a set distance. On each compute
 * tick OnComputeLogic looks up the target, first among the player's own hunters and then in the
 * current game state. It packs the target's position, next step, waypoints and destination into a
 * TargetInfo and decides whether the follower's current course still fits. When it does not,
 * ComputeNewPath rebuilds the waypoint list and cuts the stretch that would end inside
 * KeepDistance. If the follower is too close, it first steps away through
 * FindSafeDistanceCoordinate and GetCoordinateAtDirection. A missing target removes the behaviour
 * from the hunter.
 */
using System;
using System.Collections.Generic;
using HuntercoinME.Behaviour.SDK;
using HuntercoinME.Behaviour.SDK.Model;
using HuntercoinME.Behaviour.SDK.Behaviours.Generic;
using System.Linq;

namespace HuntercoinME.Behaviour.SDK.Behaviours.Generic.Commander
{
    /// <summary>
    /// The name "Commander_Follower" given here is the one FollowAction passes to AssignBehaviour
    /// to attach this behaviour to a hunter.
    /// </summary>
    [BehaviourDefinition("Commander_Follower", "Follows a target hunter", false,  "1", Configurable = false)]
    public class Commander_Follower : HunterBehaviour
    {
        [BehaviourParameter("Target", "The hunter to follow", Hint = "Select a Target")]
        public TargetHunter Target { get; set; }

        /// <summary>
        /// The attribute bounds the value to 0 through 20. At 0, the strict "less than
        /// KeepDistance" tests below would need a negative distance, so no waypoint is trimmed and
        /// no step-away is tried.
        /// </summary>
        [BehaviourParameter("Keep Distance", "The distance to keep from the target", 0, 20, Hint = "Select a Distance", DefaultValue = "0")]
        public short KeepDistance { get; set; }

        /// <summary>
        /// Resets both parameters to no target and zero distance, matching the attribute's
        /// DefaultValue.
        /// </summary>
        protected override void InitializeProperties()
        {
            Target = TargetHunter.Null;
            KeepDistance = 0;
        }

        public override string GetInstanceDetails()
        {
            return string.Format("{0} following {1} at {2} dist.", ConfigurationReferenceName, Target.ToString(), KeepDistance);
        }

        protected override void OnBeforeFirstComputeLogic()
        {
            GameBehaviourService.LogDebug("Following {0}", Target.HunterName);
            GameBehaviourService.ShowGUIMessage(GUIMessageType.Notice, "Following {0}", Target.HunterName);
        }

        protected override void OnComputeLogic()
        {
            // Skips the whole tick while the hunter cannot accept a move, so no path is cleared or
            // recomputed meanwhile.
            if (!CanMove)
            {
                GameBehaviourService.LogDebug("Pending moves - behaviour ignored");
                return;
            }

            // A Null target means nothing was selected, so the behaviour removes itself instead of
            // idling.
            if (Target == TargetHunter.Null)
            {
                StopFollowing("No target specified");
                return;
            }

            TargetInfo targetInfo = null;
            
            // Own hunters are checked first, and the general game state is searched only when the
            // name is not one of them. Both branches take the moves list from GetHunterPath for
            // the same name.
            MyHunter myHunter = GameBehaviourService.FindMyHunter(Target.HunterName);
            if (myHunter != null)
            {
                targetInfo = new TargetInfo(AutomatedHunter, myHunter.CurrentWaypoints, GameBehaviourService.GetHunterPath(Target.HunterName).Coordinates, myHunter.CurrentPosition, myHunter.NextPosition, myHunter.GetDestination());
            }
            else
            {
                Hunter hunter = GameBehaviourService.FindHunter(CurrentGameState, Target.HunterName);
                if (hunter != null)
                    targetInfo = new TargetInfo(AutomatedHunter, hunter.CurrentWaypoints, GameBehaviourService.GetHunterPath(Target.HunterName).Coordinates, hunter.CurrentPosition, hunter.NextPosition, hunter.GetDestination());
            }

            // Reached when neither lookup finds the name; the behaviour is then removed, as for a
            // Null target.
            if (targetInfo == null)
            {
                StopFollowing(string.Format("The target {0} doesn't exists, stop following", Target.HunterName));
                return;
            }

            // Queued moves are cleared on every tick that gets this far, before the decision
            // below, so they are dropped even when no new path is computed.
            if (HasQueuedMoves)
            {
                GameBehaviourService.LogDebug("Removing Queued moves for current hunter");
                GameBehaviourService.ClearQueuedMove(AutomatedHunter.Name);
            }

            Coordinate myCurrentDestination = AutomatedHunter.GetDestination();
            bool needNewComputing = false;
            // There are three tests, in order: too close; idle and too far; or heading to a spot
            // whose distance from the target's destination differs from KeepDistance. Example with
            // KeepDistance 3: an idle follower 5 away recomputes, while an idle follower exactly 3
            // away falls through to the last branch and stays put.
            if (targetInfo.DistanceFromHunter < KeepDistance)
            {
                needNewComputing = true;
            }
            else if (myCurrentDestination == Coordinate.Null && targetInfo.DistanceFromHunter > KeepDistance)
            {
                needNewComputing = true;
            }
            else if (myCurrentDestination != Coordinate.Null && targetInfo.Destination.Distance(myCurrentDestination) != KeepDistance)
            {
                needNewComputing = true;
            }
            else
            {
                GameBehaviourService.LogDebug("Keep following the target");
            }

            if (needNewComputing)
                ComputeNewPath(targetInfo);
        }

        /// <summary>
        /// Logs the reason and detaches this instance, identified by InstanceId, from the hunter.
        /// Callers return right after, since the tick has nothing left to do.
        /// </summary>
        private void StopFollowing(string reason)
        {
            GameBehaviourService.LogDebug("{0}, stop following", reason);
            GameBehaviourService.RemoveAssignedBehaviour(AutomatedHunter.Name, InstanceId);
        }

        private void ComputeNewPath(TargetInfo targetInfo)
        {
            // By default the plan is a single waypoint at the target's destination, using the path
            // from the follower's next position. When the target is moving, the path is chained
            // through the follower's next position and every target waypoint, and the target's
            // waypoint list becomes the follower's.
            Path pathToTargetDestination = GameBehaviourService.ComputePath(AutomatedHunter.NextPosition, targetInfo.Destination);
            Path pathToTarget = pathToTargetDestination;
            List<Coordinate> waypoints = new List<Coordinate>() { targetInfo.Destination };
            if (targetInfo.IsMoving)
            {
                pathToTarget = GameBehaviourService.ComputePath((new List<Coordinate>() { AutomatedHunter.NextPosition }.Concat(targetInfo.Waypoints)).ToList());
                GameBehaviourService.ComputePath(AutomatedHunter.NextPosition, targetInfo.Waypoints.First());

                waypoints = targetInfo.Waypoints;
            }
            // take away waypoints near target
            if (pathToTarget.Length > 0)
            {
                // Counts trailing waypoints that lie strictly closer than KeepDistance to the
                // target's destination. It scans from the end and stops at the first one that is
                // far enough.
                int numberOfWp = 0;
                for (int i=waypoints.Count-1; i>=0; i--)
                {
                    if(waypoints[i].Distance(targetInfo.Destination) < KeepDistance)
                    {
                        numberOfWp++;
                        continue;
                    }
                    else
                    {
                        break;
                    }
                }
                // The close waypoints are cut, and the path is scanned backward for the last
                // coordinate still at least KeepDistance from the destination; that coordinate
                // becomes the new final waypoint. Example with KeepDistance 2: waypoints [A, B,
                // D], with D the destination and B 1 away, become [A], plus the latest path step 2
                // or more away. If no step qualifies, nothing is appended.
                if(numberOfWp>0)
                {
                    waypoints = waypoints.Take(waypoints.Count - numberOfWp).ToList();
                    for(int i=pathToTarget.Coordinates.Count-1; i>=0; i--)
                    {
                        var coord = pathToTarget.Coordinates[i];
                        if(coord.Distance(targetInfo.Destination) >= KeepDistance)
                        {
                            GameBehaviourService.LogDebug("Promoting intermediate step to waypoint :({0})", coord);
                            waypoints.Add(coord);
                            break;
                        }
                    }
                }
            }

            // too close to target - find a "safe" move in the opposite direction of the hunter
            if (targetInfo.DistanceFromHunter < KeepDistance)
            {
                GameBehaviourService.LogDebug("Too close to target, step away");
                // The step-away length is the shortfall. With KeepDistance 4 and a distance of 1,
                // the follower is pushed 3 cells along each axis the direction uses.
                Coordinate safeCoordinate = FindSafeDistanceCoordinate(targetInfo, (short)(KeepDistance - targetInfo.DistanceFromHunter));
                
                if (safeCoordinate != Coordinate.Null)
                {
                    GameBehaviourService.MoveTo(AutomatedHunter.Name, safeCoordinate);
                    GameBehaviourService.LogDebug("Moving away from target({0}), to {1}", targetInfo.CurrentPosition, safeCoordinate);
                }
                else
                {
                    // No walkable cell was found in any direction, so the method returns without
                    // sending the waypoint path either.
                    GameBehaviourService.LogDebug("Can't find a safe move, do nothing and pray. Next Position:{0}, Target Next Position: {1}, SafeDistance:{2}", AutomatedHunter.NextPosition, targetInfo.NextPosition, safeCoordinate);
                    return;
                }
            }

            // The waypoint path is sent only when it has entries and does not start on the
            // follower's own cell. In the too-close case it is sent after the move to the safe
            // coordinate.
            if (waypoints.Count > 0 && waypoints.First() != AutomatedHunter.CurrentPosition)
            {
                GameBehaviourService.MoveTo(AutomatedHunter.Name, waypoints, true);
                GameBehaviourService.LogDebug("Setting new path");
            }
        }

        /// <summary>
        /// First tries the direction that targetInfo.NextPosition.GetDirection gives for the
        /// follower's current position. If that cell is unusable, it tries each Direction value
        /// except None, in declaration order. The first walkable result wins; otherwise
        /// Coordinate.Null is returned.
        /// </summary>
        private Coordinate FindSafeDistanceCoordinate(TargetInfo targetInfo, short distanceToAdd)
        {
            Coordinate result = GetCoordinateAtDirection(targetInfo.NextPosition.GetDirection(CurrentHunterPosition), targetInfo.CurrentPosition, distanceToAdd);

            if (result == Coordinate.Null)
            {
                foreach (var dir in Enum.GetValues(typeof(Direction)))
                {
                    if ((Direction)dir != Direction.None)
                    {
                        result = GetCoordinateAtDirection((Direction)dir, targetInfo.CurrentPosition, distanceToAdd);
                        if (result != Coordinate.Null)
                        {
                            GameBehaviourService.LogDebug("Found new safe coordinate to go: {0}", result);
                            break;
                        }
                    }
                }
            }

            return result;
        }

        private Coordinate GetCoordinateAtDirection(Direction direction, Coordinate fromPosition, short distanceToAdd)
        {
            // Offsets start from the follower's current position: Up adds to Y, Down subtracts
            // from it, and diagonals shift both axes by the full distance. Example: from (10,10)
            // with distance 2, DownLeft gives (8,8).
            Coordinate awayFromCenterCoordinate = CurrentHunterPosition;

            switch (direction)
            {
                case Direction.Up:
                    awayFromCenterCoordinate = awayFromCenterCoordinate + new Coordinate(0, distanceToAdd);
                    break;
                case Direction.UpRight:
                    awayFromCenterCoordinate = awayFromCenterCoordinate + new Coordinate(distanceToAdd, distanceToAdd);
                    break;
                case Direction.Right:
                    awayFromCenterCoordinate = awayFromCenterCoordinate + new Coordinate(distanceToAdd, 0);
                    break;
                case Direction.DownRight:
                    awayFromCenterCoordinate = awayFromCenterCoordinate + new Coordinate(distanceToAdd, (short)-distanceToAdd);
                    break;
                case Direction.Down:
                    awayFromCenterCoordinate = awayFromCenterCoordinate + new Coordinate(0, (short)-distanceToAdd);
                    break;
                case Direction.DownLeft:
                    awayFromCenterCoordinate = awayFromCenterCoordinate + new Coordinate((short)-distanceToAdd, (short)-distanceToAdd);
                    break;
                case Direction.Left:
                    awayFromCenterCoordinate = awayFromCenterCoordinate + new Coordinate((short)-distanceToAdd, 0);
                    break;
                case Direction.UpLeft:
                    awayFromCenterCoordinate = awayFromCenterCoordinate + new Coordinate((short)-distanceToAdd, distanceToAdd);
                    break;
            }

            MapCell cellToCheck = null;
            // A direction not listed, such as None, leaves the position unchanged. The result is
            // rejected when the game state has no cell there or the cell is not walkable.
            if (!CurrentGameState.TryGetAt(awayFromCenterCoordinate, out cellToCheck) || !cellToCheck.Walkable)
                return Coordinate.Null;

            return awayFromCenterCoordinate;
        }



        /// <summary>
        /// A one-tick snapshot of the target, built from either an own hunter or another hunter, so
        /// the rest of the class treats both the same way.
        /// </summary>
        private class TargetInfo
        {
            public List<Coordinate> Waypoints { get; private set; }
            public List<Coordinate> Moves { get; private set; }
            public Coordinate CurrentPosition { get; private set; }
            public Coordinate NextPosition { get; private set; }
            public Coordinate Destination { get; private set; }
            public Direction MovingDirection { get; private set; }
            public int MovesCount { get; private set; }
            public short DistanceFromHunter { get; private set; }

            public bool IsMoving
            {
                get
                {
                    return MovingDirection != Direction.None;
                }
            }

            public TargetInfo(MyHunter follower, List<Coordinate> targetWaypoints, List<Coordinate> targetMoves, Coordinate targetPosition, Coordinate targetNextPosition, Coordinate targetDestination)
            {
                Waypoints = targetWaypoints;
                Moves = targetMoves;
                CurrentPosition = targetPosition;
                NextPosition = targetNextPosition;
                // Without a destination, the target's current position is used instead, so the
                // distance checks always have a coordinate.
                Destination = targetDestination == Coordinate.Null ? targetPosition : targetDestination;
                // Direction.None here means current and next position give no direction, which
                // IsMoving reports as standing still.
                MovingDirection = targetPosition.GetDirection(targetNextPosition);
                // Distance is measured between both hunters' next positions and cast to short for
                // comparison with KeepDistance.
                DistanceFromHunter = (short)follower.NextPosition.Distance(targetNextPosition);
                // A null moves list counts as zero moves.
                MovesCount = targetMoves == null ? 0 : targetMoves.Count;
            }
        }
    }
}

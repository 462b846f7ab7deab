/*
 * Movement helpers on the game map: HasBank tests one cell, while MoveToward and MoveAway each
 * choose a single step. Both step methods take their candidates from GetAdjacentCoordinates: the
 * step in the main direction, then four neighbouring steps in a fixed priority order. MoveToward
 * keeps the first walkable candidate, and MoveAway keeps the walkable candidate farthest from the
 * reference. Both fall back to the current coordinate, meaning no move.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using HuntercoinME.Behaviour.SDK.Model;

namespace HuntercoinME.Behaviour.SDK
{
    public static class Coordinate_Extension
    {
        public static bool HasBank(this Coordinate coordinate, GameState gameState)
        {
            // The Coordinate.Null sentinel is rejected before GetAt, so game state is never
            // queried for it.
            if (coordinate.Equals(Coordinate.Null))
            {
                return false;
            }
            return gameState.GetAt(coordinate).HasBank;
        }

        /// <summary>
        /// Returns the first walkable coordinate toward the destination, trying the main direction first and then the adjacent ones,
        /// or the source coordinate if none is available
        /// </summary>
        /// <param name="currentCoordinate"></param>
        /// <param name="destinationCoordinate"></param>
        /// <param name="gameState"></param>
        /// <returns></returns>
        public static Coordinate MoveToward(this Coordinate currentCoordinate, Coordinate destinationCoordinate, GameState gameState)
        {
            // Best direction is the ideal path to the destination
            var mainDirection = currentCoordinate.GetDirection(destinationCoordinate);

            // The other directions in order of fallback priority
            var directionList = GetAdjacentCoordinates(currentCoordinate, mainDirection);

            // The first walkable candidate wins regardless of distance, so a blocked main step can
            // produce a sideways move that brings the hunter no closer.
            foreach (var dir in directionList)
            {
                if (gameState.IsWalkableAt(dir))
                {
                    return dir;
                }
            }
            // Reached only when all candidates are blocked; returning the input tells the caller
            // no step was possible.
            return currentCoordinate;
        }

        /// <summary>
        /// Returns the walkable coordinate, among the main direction away from the reference and the adjacent ones, farthest from the reference,
        /// or the source coordinate if none is available
        /// </summary>
        /// <param name="currentCoordinate"></param>
        /// <param name="referenceCoordinate"></param>
        /// <param name="gameState"></param>
        /// <returns></returns>
        public static Coordinate MoveAway(this Coordinate currentCoordinate, Coordinate referenceCoordinate, GameState gameState)
        {
            // Best direction is the opposite of the ideal path to the reference
            var mainDirection = referenceCoordinate.GetDirection(currentCoordinate);

            // The other directions in order of fallback priority
            var messyList =
                from coord in GetAdjacentCoordinates(currentCoordinate, mainDirection)
                where gameState.IsWalkableAt(coord)
                select coord;

            // Starting from int.MinValue means the first walkable candidate is always taken. If
            // none is walkable, the current coordinate is kept.
            var safestCoord = currentCoordinate;
            var maxDistance = int.MinValue;

            foreach (var coord in messyList)
            {
                var dist = referenceCoordinate.Distance(coord);
                // The strict comparison keeps the earlier candidate on a tie. For example, if the
                // main step and a side step are equally far from the reference, the main step
                // wins.
                if (dist > maxDistance)
                {
                    maxDistance = dist;
                    safestCoord = coord;
                }
            }

            return safestCoord;
        }

        /// <summary>
        /// Builds the ordered candidate list. The main step comes first, then the two directions 45
        /// degrees to either side of it, then the two at 90 degrees; backward directions are never
        /// offered. For example, Top gives Top, TopLeft, TopRight, Left, Right. Any Direction value
        /// not listed in the switch leaves only the main step.
        /// </summary>
        private static List<Coordinate> GetAdjacentCoordinates(Coordinate referenceCoordinate, Direction direction)
        {
            var directionList = new List<Coordinate>(5) { referenceCoordinate.Move(direction) };

            switch (direction)
            {
                case Direction.Top:
                    directionList.Add(referenceCoordinate.Move(Direction.TopLeft));
                    directionList.Add(referenceCoordinate.Move(Direction.TopRight));
                    directionList.Add(referenceCoordinate.Move(Direction.Left));
                    directionList.Add(referenceCoordinate.Move(Direction.Right));
                    break;

                case Direction.Right:
                    directionList.Add(referenceCoordinate.Move(Direction.TopRight));
                    directionList.Add(referenceCoordinate.Move(Direction.BottomRight));
                    directionList.Add(referenceCoordinate.Move(Direction.Top));
                    directionList.Add(referenceCoordinate.Move(Direction.Bottom));
                    break;

                case Direction.Bottom:
                    directionList.Add(referenceCoordinate.Move(Direction.BottomLeft));
                    directionList.Add(referenceCoordinate.Move(Direction.BottomRight));
                    directionList.Add(referenceCoordinate.Move(Direction.Left));
                    directionList.Add(referenceCoordinate.Move(Direction.Right));
                    break;

                // Here the bottom-side neighbours come before the top-side ones, the reverse of
                // the Right case, which changes which step wins a tie.
                case Direction.Left:
                    directionList.Add(referenceCoordinate.Move(Direction.BottomLeft));
                    directionList.Add(referenceCoordinate.Move(Direction.TopLeft));
                    directionList.Add(referenceCoordinate.Move(Direction.Bottom));
                    directionList.Add(referenceCoordinate.Move(Direction.Top));
                    break;

                case Direction.TopRight:
                    directionList.Add(referenceCoordinate.Move(Direction.Top));
                    directionList.Add(referenceCoordinate.Move(Direction.Right));
                    directionList.Add(referenceCoordinate.Move(Direction.TopLeft));
                    directionList.Add(referenceCoordinate.Move(Direction.BottomRight));
                    break;

                case Direction.BottomRight:
                    directionList.Add(referenceCoordinate.Move(Direction.Right));
                    directionList.Add(referenceCoordinate.Move(Direction.Bottom));
                    directionList.Add(referenceCoordinate.Move(Direction.TopRight));
                    directionList.Add(referenceCoordinate.Move(Direction.BottomLeft));
                    break;

                case Direction.BottomLeft:
                    directionList.Add(referenceCoordinate.Move(Direction.Bottom));
                    directionList.Add(referenceCoordinate.Move(Direction.Left));
                    directionList.Add(referenceCoordinate.Move(Direction.BottomRight));
                    directionList.Add(referenceCoordinate.Move(Direction.TopLeft));
                    break;

                case Direction.TopLeft:
                    directionList.Add(referenceCoordinate.Move(Direction.Left));
                    directionList.Add(referenceCoordinate.Move(Direction.Top));
                    directionList.Add(referenceCoordinate.Move(Direction.BottomLeft));
                    directionList.Add(referenceCoordinate.Move(Direction.TopRight));
                    break;
            }
            return directionList;
        }
    }
}

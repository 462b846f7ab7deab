using System;
using System.Collections.Generic;

namespace HuntercoinME.Behaviour.SDK.Model
{
    /// <summary>
    /// A computed route: its waypoints and every step cell, the start cell first.
    /// </summary>
    public class Path
    {
        public static readonly Path Empty = new Path(new List<Coordinate>(), new List<Coordinate>(), new List<int>());

        public List<Coordinate> Waypoints { get; private set; }

        public List<Coordinate> Coordinates { get; private set; }

        /// <summary>
        /// Indexes into Coordinates of the cells that are waypoints.
        /// </summary>
        public List<int> WaypointIndexes { get; private set; }

        /// <summary>
        /// Number of steps: the cells after the start cell.
        /// </summary>
        public int Length
        {
            get { return Math.Max(Coordinates.Count - 1, 0); }
        }

        public Path(List<Coordinate> waypoints, List<Coordinate> steps, List<int> waypointIndexes)
        {
            this.Waypoints = waypoints;
            this.Coordinates = steps;
            this.WaypointIndexes = waypointIndexes;
        }

        /// <summary>
        /// The cell reached after the given step (0 is the start), the destination past the end,
        /// or the fallback when the path has no cells.
        /// </summary>
        public Coordinate GetStepCoordinateOrDestination(int step, Coordinate fallback)
        {
            if (Coordinates.Count == 0)
                return fallback;

            return Coordinates[Math.Min(step, Coordinates.Count - 1)];
        }
    }
}

/*
 * Records a pending name update for a hunter under its transaction id, including whether it
 * destructs and which waypoints it carries.
 */
using System;
using System.Collections.Generic;

namespace HuntercoinME.Behaviour.SDK.Model
{
    [Serializable()]
    public class PendingNameUpdate
    {
        public string TxId { get; protected set; }

        public string HunterName { get; set; }
        public bool HasDestruct { get; protected set; }

        public bool HasWaypoints { get; protected set; }
        public List<Coordinate> WayPoints { get; protected set; }

        public PendingNameUpdate(string txId, string hunterName, bool hasDestruct, List<Coordinate> waypoints)
        {
            this.TxId = txId;
            this.HunterName = hunterName;
            this.HasDestruct = hasDestruct;

            // HasWaypoints depends only on whether the list is non-null, so an empty list still
            // counts as having waypoints.
            this.HasWaypoints = waypoints != null;
            this.WayPoints = waypoints;
        }
    }
}

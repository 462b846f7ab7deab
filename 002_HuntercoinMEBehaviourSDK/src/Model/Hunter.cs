using System;
using System.Collections.Generic;

namespace HuntercoinME.Behaviour.SDK.Model
{
    /// <summary>
    /// Team colours in game order. The names are used as text (style classes such as
    /// "YellowHunter"), so they match DataGridConfiguration.CellClass.
    /// </summary>
    public enum TeamColor : byte
    {
        Yellow,
        Red,
        Green,
        Blue
    }

    public class Team
    {
        public string Name { get; set; }
        public TeamColor Color { get; set; }
        public int Poison { get; set; }
        public string RewardAddress { get; set; }
        public float CoinValue { get; set; }
        public List<Hunter> Hunters { get; private set; }

        public Team()
        {
            this.Hunters = new List<Hunter>();
        }
    }

    public class Hunter
    {
        public ushort Index { get; set; }
        public CoordinateList CurrentWaypoints { get; set; }
        public float Loot { get; set; }
        public Coordinate CurrentPosition { get; set; }
        public Coordinate NextPosition { get; set; }
        public Coordinate StartingPosition { get; set; }
        public int InSpawnArea { get; set; }
        public Team Team { get; set; }

        public TeamColor Color
        {
            get { return Team.Color; }
        }

        /// <summary>
        /// "team.index", the form that hunter lookups split on the last dot.
        /// </summary>
        public string GetFullName()
        {
            return Team.Name + "." + Index;
        }

        /// <summary>
        /// The last waypoint, or Coordinate.Null when the hunter has none.
        /// </summary>
        public Coordinate GetDestination()
        {
            return CurrentWaypoints != null && CurrentWaypoints.Count > 0 ? CurrentWaypoints[CurrentWaypoints.Count - 1] : Coordinate.Null;
        }
    }

    /// <summary>
    /// One of the player's own hunters, with the behaviours assigned to it.
    /// </summary>
    public class MyHunter : Hunter
    {
        public string Name { get; private set; }
        public bool IsNew { get; private set; }
        public MyTeam MyTeam { get; private set; }
        public bool HasPendingMarker { get; private set; }
        public PendingMove PendingMove { get; private set; }
        public int EnemiesNear { get; private set; }
        public bool BehavioursEnabled { get; set; }
        public List<HunterBehaviour> Behaviours { get; private set; }

        public MyHunter(Hunter hunter, bool isNew, string fullName, MyTeam team, bool hasPendingMarker, PendingMove pendingMove, int enemiesNear)
        {
            this.Name = fullName;
            this.Team = hunter.Team;
            this.BehavioursEnabled = true;
            this.Behaviours = new List<HunterBehaviour>();
            CopyFrom(hunter, isNew, team, hasPendingMarker, pendingMove, enemiesNear);
        }

        /// <summary>
        /// Takes the fresh block data but keeps Name, Behaviours and BehavioursEnabled, so the
        /// behaviours holding this instance stay live.
        /// </summary>
        public void Update(MyHunter fresh)
        {
            this.Team = fresh.Team;
            CopyFrom(fresh, fresh.IsNew, fresh.MyTeam, fresh.HasPendingMarker, fresh.PendingMove, fresh.EnemiesNear);
        }

        private void CopyFrom(Hunter hunter, bool isNew, MyTeam team, bool hasPendingMarker, PendingMove pendingMove, int enemiesNear)
        {
            this.Index = hunter.Index;
            this.CurrentWaypoints = hunter.CurrentWaypoints;
            this.Loot = hunter.Loot;
            this.CurrentPosition = hunter.CurrentPosition;
            this.NextPosition = hunter.NextPosition;
            this.StartingPosition = hunter.StartingPosition;
            this.InSpawnArea = hunter.InSpawnArea;
            this.IsNew = isNew;
            this.MyTeam = team;
            this.HasPendingMarker = hasPendingMarker;
            this.PendingMove = pendingMove;
            this.EnemiesNear = enemiesNear;
        }
    }

    /// <summary>
    /// One of the player's own teams. Hunters are merged by the behaviours manager, not by Update.
    /// </summary>
    public class MyTeam
    {
        public Team Team { get; private set; }
        public string Name { get { return Team.Name; } }
        public bool HasPendingTransaction { get; private set; }
        public bool IsNew { get; private set; }
        public List<string> MyDeadHunters { get; private set; }
        public List<MyHunter> Hunters { get; private set; }
        public bool BehavioursEnabled { get; set; }

        public MyTeam(Team team, bool hasPendingTransaction, bool isNew, List<string> deadHunterNames)
        {
            this.Team = team;
            this.HasPendingTransaction = hasPendingTransaction;
            this.IsNew = isNew;
            this.MyDeadHunters = deadHunterNames ?? new List<string>();
            this.Hunters = new List<MyHunter>();
            this.BehavioursEnabled = true;
        }

        /// <summary>
        /// Takes the fresh team data and dead hunter names; keeps Hunters and BehavioursEnabled.
        /// </summary>
        public void Update(MyTeam fresh)
        {
            this.Team = fresh.Team;
            this.HasPendingTransaction = fresh.HasPendingTransaction;
            this.IsNew = fresh.IsNew;
            this.MyDeadHunters = fresh.MyDeadHunters;
        }
    }

    public class PendingMove
    {
        public List<Coordinate> Waypoints { get; set; }
    }

    public class EnemyHunter
    {
        public Hunter Hunter { get; private set; }
        public int Distance { get; private set; }

        public EnemyHunter(Hunter hunter, int distance)
        {
            this.Hunter = hunter;
            this.Distance = distance;
        }
    }

    /// <summary>
    /// A hunter chosen by full name. Its text form is the name; null or empty text gives Null.
    /// </summary>
    [Serializable]
    public struct TargetHunter
    {
        public static readonly TargetHunter Null = new TargetHunter(null);

        public string HunterName { get; private set; }

        public TargetHunter(string hunterName) : this()
        {
            this.HunterName = string.IsNullOrEmpty(hunterName) ? null : hunterName;
        }

        public static explicit operator TargetHunter(string hunterName)
        {
            return new TargetHunter(hunterName);
        }

        public static bool operator ==(TargetHunter a, TargetHunter b)
        {
            return a.HunterName == b.HunterName;
        }

        public static bool operator !=(TargetHunter a, TargetHunter b)
        {
            return !(a == b);
        }

        public override bool Equals(object obj)
        {
            return obj is TargetHunter && this == (TargetHunter)obj;
        }

        public override int GetHashCode()
        {
            return HunterName == null ? 0 : HunterName.GetHashCode();
        }

        public override string ToString()
        {
            return HunterName ?? string.Empty;
        }
    }
}

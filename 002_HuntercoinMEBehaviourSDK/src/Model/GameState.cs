using System;
using System.Collections.Generic;
using System.Linq;

namespace HuntercoinME.Behaviour.SDK.Model
{
    public class Bank
    {
        /// <summary>
        /// Sentinel bank at Coordinate.Null with zero life.
        /// </summary>
        public static readonly Bank Null = new Bank(Coordinate.Null.X, Coordinate.Null.Y, 0);

        public Coordinate Coordinate { get; private set; }
        public short Life { get; private set; }

        public Bank(short x, short y, short life)
        {
            this.Coordinate = new Coordinate(x, y);
            this.Life = life;
        }

        public override string ToString()
        {
            return string.Format("{0} (life {1})", Coordinate, Life);
        }
    }

    public class Loot
    {
        public Coordinate Coordinate { get; private set; }
        public float Amount { get; private set; }

        public Loot(short x, short y, float amount)
        {
            this.Coordinate = new Coordinate(x, y);
            this.Amount = amount;
        }
    }

    public class MapCell
    {
        public Coordinate Coordinate { get; private set; }
        public bool Walkable { get; private set; }
        public float SpawnCoinValue { get; set; }
        public float CoinValue { get; set; }
        public float LootValue { get; set; }
        public bool HasCrown { get; set; }
        public bool HasHeart { get; set; }
        public bool HasMovingHunters { get; set; }
        public bool HasOwnHunters { get; set; }
        public bool IsSpawnArea { get; set; }
        public short BankLife { get; set; }
        public List<string> Hunters { get; set; }

        public bool HasBank
        {
            // Only a positive BankLife counts as a bank; zero or negative means none.
            get { return BankLife > 0; }
        }

        public MapCell(bool walkable, int x, int y)
        {
            this.Walkable = walkable;
            // The int arguments are cast to short, so values outside the short range wrap rather
            // than throw in the default unchecked context.
            this.Coordinate = new Coordinate((short)x, (short)y);
            this.Hunters = new List<string>();
        }
    }

    /// <summary>
    /// Snapshot of one block. MapCells is indexed [y][x].
    /// </summary>
    public class GameState
    {
        public int Height { get; set; }
        public bool IsDisaster { get; set; }
        public int LastDisaster { get; set; }
        public TimeSpan LoadTime { get; set; }
        public List<string> MyDeadTeams { get; set; }
        public List<string> MyDeadHunters { get; set; }
        public List<Team> Enemies { get; set; }
        public List<Heart> Hearts { get; set; }
        public List<Loot> Loots { get; set; }
        public List<Bank> Banks { get; set; }
        public MapCell[][] MapCells { get; set; }

        /// <summary>
        /// No bounds check: an off-map coordinate throws IndexOutOfRangeException. Use TryGetAt
        /// when the coordinate may lie outside the map.
        /// </summary>
        public MapCell GetAt(Coordinate coordinate)
        {
            return MapCells[coordinate.Y][coordinate.X];
        }

        public bool TryGetAt(Coordinate coordinate, out MapCell cell)
        {
            cell = null;
            // Y is checked before its row is indexed, and X is checked against that row's own
            // length, so rows of different widths are handled.
            if (coordinate.Y < 0 || coordinate.Y >= MapCells.Length || coordinate.X < 0 || coordinate.X >= MapCells[coordinate.Y].Length)
                return false;

            cell = MapCells[coordinate.Y][coordinate.X];
            return true;
        }

        public bool IsWalkableAt(Coordinate coordinate)
        {
            MapCell cell;
            return TryGetAt(coordinate, out cell) && cell.Walkable;
        }

        public short GetBankLife(Coordinate coordinate)
        {
            MapCell cell;
            // Off-map coordinates read as 0 bank life here and 0 loot below, the same as an empty
            // cell.
            return TryGetAt(coordinate, out cell) ? cell.BankLife : (short)0;
        }

        public float GetLootAt(Coordinate coordinate)
        {
            MapCell cell;
            return TryGetAt(coordinate, out cell) ? cell.LootValue : 0;
        }

        /// <summary>
        /// Enemy hunters whose next position lies within range, nearest first.
        /// </summary>
        public IEnumerable<Hunter> GetEnemiesInRange(Coordinate center, short range)
        {
            // Lazy: Enemies is read when the result is enumerated, not when this is called.
            // OrderBy is stable, so hunters at equal distance keep their team order.
            return Enemies.SelectMany(t => t.Hunters)
                .Select(h => new { h, distance = h.NextPosition.Distance(center) })
                .Where(a => a.distance <= range)
                .OrderBy(a => a.distance)
                .Select(a => a.h);
        }

        /// <summary>
        /// Banks within range. For recycling, a bank's life must also cover the distance plus 3,
        /// the margin that IEnumerable_Bank_Extension.Reachable adds for recycling.
        /// </summary>
        public IEnumerable<Bank> GetBanksInRange(Coordinate center, short range, bool toRecycle)
        {
            // When toRecycle is false, life is ignored. Example: a bank 4 away with range 5 is
            // always found, but for recycling only if its Life is at least 7.
            return Banks.Where(b => b.Coordinate.Distance(center) <= range && (!toRecycle || b.Life >= b.Coordinate.Distance(center) + 3));
        }
    }
}

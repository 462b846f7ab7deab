using System;
using System.Globalization;

namespace HuntercoinME.Behaviour.SDK.Model
{
    /// <summary>
    /// The eight map directions plus None. Up is +Y. Both naming sets (Up/Down and Top/Bottom)
    /// stand for the same values.
    /// </summary>
    public enum Direction
    {
        None, Up, UpRight, Right, DownRight, Down, DownLeft, Left, UpLeft,
        Top = Up, TopRight = UpRight, BottomRight = DownRight, Bottom = Down, BottomLeft = DownLeft, TopLeft = UpLeft
    }

    /// <summary>
    /// A map cell position. Its text form is "x;y", which the explicit cast from string reads
    /// back; null or empty text gives Null, a position off the map.
    /// </summary>
    [Serializable]
    public struct Coordinate : IEquatable<Coordinate>
    {
        public static readonly Coordinate Null = new Coordinate(short.MinValue, short.MinValue);

        public short X { get; private set; }
        public short Y { get; private set; }

        public Coordinate(short x, short y) : this()
        {
            X = x;
            Y = y;
        }

        /// <summary>
        /// Steps needed when diagonal moves are allowed: the larger of the two axis gaps.
        /// </summary>
        public int Distance(Coordinate other)
        {
            return Math.Max(Math.Abs(other.X - X), Math.Abs(other.Y - Y));
        }

        public Direction GetDirection(Coordinate to)
        {
            int dx = Math.Sign(to.X - X), dy = Math.Sign(to.Y - Y);
            for (int i = 1; i <= 8; i++)
            {
                if (Offsets[i, 0] == dx && Offsets[i, 1] == dy)
                    return (Direction)i;
            }
            return Direction.None;
        }

        public Coordinate Move(Direction direction)
        {
            return new Coordinate((short)(X + Offsets[(int)direction, 0]), (short)(Y + Offsets[(int)direction, 1]));
        }

        // Indexed by Direction: None, Up, UpRight, Right, DownRight, Down, DownLeft, Left, UpLeft.
        private static readonly int[,] Offsets = { { 0, 0 }, { 0, 1 }, { 1, 1 }, { 1, 0 }, { 1, -1 }, { 0, -1 }, { -1, -1 }, { -1, 0 }, { -1, 1 } };

        public static Coordinate operator +(Coordinate a, Coordinate b)
        {
            return new Coordinate((short)(a.X + b.X), (short)(a.Y + b.Y));
        }

        public static Coordinate operator -(Coordinate a, Coordinate b)
        {
            return new Coordinate((short)(a.X - b.X), (short)(a.Y - b.Y));
        }

        public static bool operator ==(Coordinate a, Coordinate b)
        {
            return a.X == b.X && a.Y == b.Y;
        }

        public static bool operator !=(Coordinate a, Coordinate b)
        {
            return !(a == b);
        }

        public bool Equals(Coordinate other)
        {
            return this == other;
        }

        public override bool Equals(object obj)
        {
            return obj is Coordinate && this == (Coordinate)obj;
        }

        public override int GetHashCode()
        {
            return (X << 16) ^ (ushort)Y;
        }

        public override string ToString()
        {
            return string.Format(CultureInfo.InvariantCulture, "{0};{1}", X, Y);
        }

        public static explicit operator Coordinate(string text)
        {
            if (string.IsNullOrEmpty(text))
                return Null;

            var parts = text.Split(';');
            return new Coordinate(short.Parse(parts[0], CultureInfo.InvariantCulture), short.Parse(parts[1], CultureInfo.InvariantCulture));
        }
    }
}

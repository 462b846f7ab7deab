// Stand-in for XNA 4.0 (Microsoft.Xna.Framework.Point): an integer point.
using System;

namespace Microsoft.Xna.Framework
{
    [Serializable]
    public struct Point : IEquatable<Point>
    {
        public int X;
        public int Y;

        public Point(int x, int y) { X = x; Y = y; }

        public static Point Zero => new Point();

        public static bool operator ==(Point a, Point b) => a.X == b.X && a.Y == b.Y;
        public static bool operator !=(Point a, Point b) => !(a == b);

        public bool Equals(Point other) => this == other;
        public override bool Equals(object obj) => obj is Point p && this == p;
        public override int GetHashCode() => X ^ (Y << 16) ^ (Y >> 16);
        public override string ToString() => "{X:" + X + " Y:" + Y + "}";
    }
}

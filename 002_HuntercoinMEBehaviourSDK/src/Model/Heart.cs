/*
 * A serializable value type that marks a heart by its map coordinate, with equality and hashing
 * delegated entirely to that coordinate.
 */
using System;
namespace HuntercoinME.Behaviour.SDK.Model
{
    [Serializable]
    public struct Heart
    {
        public Coordinate Coordinate;
        public Heart(short x, short y)
        {
            Coordinate = new Coordinate(x, y);
        }

        public override bool Equals(object obj)
        {
            // Any object that is not a boxed Heart, including null, compares unequal.
            return obj is Heart && this == (Heart)obj;
        }

        public override int GetHashCode()
        {
            return Coordinate.GetHashCode();
        }

        public static bool operator ==(Heart source, Heart dest)
        {
            return source.Coordinate == dest.Coordinate;
        }
        public static bool operator !=(Heart source, Heart dest)
        {
            return !(source == dest);
        }

        /// <summary>
        /// Built from Coordinate.Null's components, so any heart placed at that coordinate equals
        /// Empty.
        /// </summary>
        public static readonly Heart Empty = new Heart(Coordinate.Null.X, Coordinate.Null.Y);
    }
}

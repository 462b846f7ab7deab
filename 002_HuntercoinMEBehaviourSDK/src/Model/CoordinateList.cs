/*
 * Holds an ordered list of coordinates with a text form and a windowed equality test. ToString
 * appends "-" after every item, including the last, so two items give "A-B-" and an empty list
 * gives "".
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;

namespace HuntercoinME.Behaviour.SDK.Model
{
    [Serializable()]
    public class CoordinateList : List<Coordinate>
    {
        public CoordinateList() : base() { }

        public CoordinateList(IEnumerable<Coordinate> coordinates) : base(coordinates) { }

        public override string ToString()
        {
            var str = new StringBuilder();

            foreach (var item in this)
            {
                str.Append(item.ToString());
                str.Append("-");
            }

            return str.ToString();
        }

        public bool SameCoordinatesAs(CoordinateList list, int maxCount = 0, int fromIndex = 0)
        {
            if (list == null) return false;
            // A fromIndex equal to a count is allowed and gives an empty window; a value past
            // either count returns false. A negative fromIndex is treated as zero.
            if (fromIndex > this.Count) return false;
            if (fromIndex > list.Count) return false;

            var my = this as IEnumerable<Coordinate>;
            var other = list as IEnumerable<Coordinate>;

            if (fromIndex > 0)
            {
                my = my.Skip(fromIndex);
                other = other.Skip(fromIndex);
            }

            // A maxCount of zero or less means no limit. For example, with lengths 5 and 3,
            // fromIndex 1 and maxCount 2, items 1 and 2 of each list are compared. Without the
            // limit, windows of 4 and 2 items differ in length and the result is false.
            if (maxCount > 0)
            {
                my = my.Take(maxCount);
                other = other.Take(maxCount);
            }

            return my.SequenceEqual(other);
        }
    }
}

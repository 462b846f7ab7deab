/*
 * Traces straight grid lines cell by cell and checks that every cell crossed is walkable; it uses
 * this to shorten paths and to turn them into steps. AdvanceAlongPath does one step: it takes a
 * segment start, a current cell and a list used as a stack whose last entry is the next target.
 * HasClearLine repeats that step toward a single target. SimplifyPath binary-searches with
 * HasClearLine for the farthest visible point, and BuildPath records every step into a StepPath.
 * Both of those consume the list they are given.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Xna.Framework;

public sealed class LinePathBuilder
{
    HuntGrid grid;
    public LinePathBuilder(HuntGrid pGrid) { grid = pGrid; }

    public bool HasClearLine(Vector2 source, Vector2 target)
    {
        List<Vector2> targets = new List<Vector2>();
        Vector2 start = source, reached = source;
        targets.Add(target);
        // The loop ends once the target is popped or a blocked cell clears the list, and only the
        // first case leaves reached equal to target; if source already equals target, the first
        // step pops it and the result is true.
        while (targets.Count > 0)
            AdvanceAlongPath(ref start, ref reached, targets);
        return reached == target;
    }
    public void AdvanceAlongPath(ref Vector2 source, ref Vector2 destination, List<Vector2> pLst)
    {
        if (pLst.Count == 0)
        {
            source = destination;
            return;
        }
        if (destination == pLst.LastOrDefault())
        {
            source = destination;
            while (pLst.Count > 0 && destination == pLst.LastOrDefault())
                pLst.RemoveAt(pLst.Count - 1);
            if (pLst.Count == 0)
                return;
        }
        {
            Vector2 next = new Vector2();
            {
                {
                    Vector2 target = pLst.LastOrDefault();
                    int dx = (int)(target.X - source.X);
                    int dy = (int)(target.Y - source.Y);
                    // The axis with the larger difference moves exactly one cell, and the other
                    // coordinate is read off the line from the segment start; a tie moves on Y.
                    // From (0,0) to (3,1) the cells are (1,0), (2,1), (3,1).
                    if (Math.Abs(dx) > Math.Abs(dy))
                    {
                        next.X = StepToward((int)destination.X, (int)target.X);
                        next.Y = InterpolateLine((int)next.X, (int)destination.Y, dx, dy, (int)source.X, (int)source.Y);
                    }
                    else
                    {
                        {
                            next.Y = StepToward((int)destination.Y, (int)target.Y);
                            next.X = InterpolateLine((int)next.Y, (int)destination.X, dy, dx, (int)source.Y, (int)source.X);
                        }
                    }
                    // A blocked cell ends the trace: the list is cleared and destination stays on
                    // the last walkable cell.
                    if (!this.grid.GetCell((short)next.X, (short)next.Y).IsWalkable)
                    {
                        source = destination;
                        pLst.Clear();
                        return;
                    }
                    else
                    {
                        destination = next;
                        if (destination == target)
                        {
                            source = destination;
                            while (pLst.Count > 0 && destination == pLst.LastOrDefault())
                                pLst.RemoveAt(pLst.Count - 1);
                        }
                    }
                }
            }
        }
    }

    public List<Vector2> SimplifyPath(Vector2 source, List<Vector2> pEnd)
    {
        List<Vector2> lst = new List<Vector2>();
        lst.Add(source);
        if (pEnd.Count > 0)
        {
            while (pEnd.Count > 0)
            {
                int min = 0;
                int cut = pEnd.Count;
                // Binary search for the largest index whose point has a clear line from the last
                // kept point; index 0 is kept without a test. With five points that are clear up
                // to index 2, it tries 2, then 3, and stops with min at 2.
                while (min < cut - 1)
                {
                    int pivot = (min + cut) / 2;
                    if (HasClearLine(lst[lst.Count - 1], pEnd[pivot]))
                        min = pivot;
                    else
                        cut = pivot;
                }
                pEnd.RemoveRange(0, min);
                lst.Add(pEnd[0]);
                pEnd.RemoveAt(0);
            }
        }
        return lst;
    }

    public StepPath BuildPath(Vector2 source, List<Vector2> pEnd, StepPath.PathMode pLine)
    {
        StepPath path = new StepPath(pLine);
        if (pEnd.Count > 0)
        {
            // After the reverse, the first target is the last entry, the top of the stack that
            // AdvanceAlongPath pops from.
            pEnd.Reverse();
            Vector2 segmentStart = source;
            source = pEnd.LastOrDefault();
            int targetsLeft = pEnd.Count;
            pEnd.RemoveAt(pEnd.Count - 1);
            do
            {
                bool isWayPoint = false;
                // A change in list size means the last step popped a target, so the next recorded
                // point is a waypoint; the first point always is, since one entry was removed just
                // before the loop.
                if (targetsLeft != pEnd.Count)
                {
                    isWayPoint = true;
                    targetsLeft = pEnd.Count;
                }
                path.AddPoint(this.grid, source, isWayPoint);
                AdvanceAlongPath(ref segmentStart, ref source, pEnd);
            } while (pEnd.Count > 0);
            // A blocked or finished trace can leave the final cell unrecorded, so that cell is
            // added as a waypoint unless the last point already matches it, compared as is in
            // Screen mode and otherwise after grid.ScaleToPosition.
            if (path.Points.Count == 0 || path.Points[path.Points.Count - 1].coordinate != (pLine == StepPath.PathMode.Screen ? source : this.grid.ScaleToPosition(source, true)))
                path.AddPoint(this.grid, source, true);
        }
        return path;
    }

    /// <summary>
    /// Moves value one step toward goal; for example (3,7) gives 4, and (5,5) gives 5.
    /// </summary>
    static int StepToward(int value, int goal) { return value < goal ? value + 1 : value > goal ? value - 1 : value; }
    /// <summary>
    /// Integer line interpolation rounded to nearest: it gives
    /// minorStart + (major-majorStart)*minorDelta/majorDelta. For example major-majorStart=1,
    /// minorDelta=1, majorDelta=3 gives (1+1)/3 = 0, and major-majorStart=2 gives (2+1)/3 = 1.
    /// </summary>
    static int InterpolateLine(int major, int currentMinor, int majorDelta, int minorDelta, int majorStart, int minorStart)
    {
        if (minorDelta != 0)
        {
            int offset = ((major - majorStart) * minorDelta);
            // The magnitude is rounded, divided by majorDelta and then given the sign of offset,
            // so rounding is symmetric about zero. When called from AdvanceAlongPath, majorDelta
            // is zero only if minorDelta is too, and then the division is skipped.
            int minorOffset = (Math.Abs(offset) + Math.Abs(majorDelta) / 2) / majorDelta;
            if (offset < 0)
                minorOffset = -minorOffset;
            return minorOffset + minorStart;
        }
        else
            return currentMinor;
    }
}

using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Xna.Framework;

public sealed class LinePathBuilder
{
    HuntGrid grid;
    public LinePathBuilder(HuntGrid pGrid) { grid = pGrid; }

    /// <summary>
    /// Walks tile by tile from source toward target and reports whether the walk reached target
    /// without hitting a tile that can't be walked.
    /// </summary>
    public bool HasClearLine(Vector2 source, Vector2 target)
    {
        List<Vector2> dgv = new List<Vector2>();
        Vector2 esi = source, edi = source;
        dgv.Add(target);
        while (dgv.Count > 0)
            AdvanceAlongPath(ref esi, ref edi, dgv);
        return edi == target;
    }
    /// <summary>
    /// Each call moves destination one grid step along the straight line from source to the last
    /// point in pLst. Reaching that point pops it; a tile that can't be walked clears the list.
    /// </summary>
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
            Vector2 m = new Vector2();
            {
                {
                    Vector2 a = pLst.LastOrDefault();
                    int edx2 = (int)(a.X - source.X);
                    int eax = (int)(a.Y - source.Y);
                    // Steps go along the major axis one unit at a time, and the other coordinate
                    // is worked out from the slope, as in Bresenham line drawing.
                    if (Math.Abs(edx2) > Math.Abs(eax))
                    {
                        m.X = LowIterator((int)destination.X, (int)a.X);
                        m.Y = ZLog((int)m.X, (int)destination.Y, edx2, eax, (int)source.X, (int)source.Y);
                    }
                    else
                    {
                        {
                            m.Y = LowIterator((int)destination.Y, (int)a.Y);
                            m.X = ZLog((int)m.Y, (int)destination.X, eax, edx2, (int)source.Y, (int)source.X);
                        }
                    }
                    if (!this.grid.GetCell((short)m.X, (short)m.Y).IsWalkable)
                    {
                        // The walk stops here, and destination stays on the last tile that could
                        // be walked.
                        source = destination;
                        pLst.Clear();
                        return;
                    }
                    else
                    {
                        destination = m;
                        if (destination == a)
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
                // Binary search for the furthest point still in clear sight. This relies on
                // visibility being monotone along the path; points after a blocked one are treated
                // as blocked.
                while (min < cut - 1)
                {
                    int pivot = (min + cut) / 2;
                    if (HasClearLine(lst[lst.Count - 1], pEnd[pivot]))
                        min = pivot;
                    else
                        cut = pivot;
                }
                // pEnd is changed in place, and it is empty when the method returns.
                pEnd.RemoveRange(0, min);
                lst.Add(pEnd[0]);
                pEnd.RemoveAt(0);
            }
        }
        return lst;
    }

    public StepPath BuildPath(Vector2 source, List<Vector2> pEnd, StepPath.PathMode pLine)
    {
        StepPath bp = new StepPath(pLine);
        if (pEnd.Count > 0)
        {
            // AdvanceAlongPath takes targets from the end of the list, so the list is reversed to
            // walk it in order; the caller's list is changed and emptied.
            pEnd.Reverse();
            Vector2 edi = source;
            source = pEnd.LastOrDefault();
            int dbg_fi = pEnd.Count;
            pEnd.RemoveAt(pEnd.Count - 1);
            do
            {
                bool f = false;
                // A point is flagged as a waypoint when the step before it used up a target in
                // pEnd.
                if (dbg_fi != pEnd.Count)
                {
                    f = true;
                    dbg_fi = pEnd.Count;
                }
                bp.AddPoint(this.grid, source, f);
                AdvanceAlongPath(ref edi, ref source, pEnd);
            } while (pEnd.Count > 0);
            // This makes sure the route ends exactly on the last coordinate that was reached.
            if (bp.Points.Count == 0 || bp.Points[bp.Points.Count - 1].coordinate != (pLine == StepPath.PathMode.Screen ? source : this.grid.ScaleToPosition(source, true)))
                bp.AddPoint(this.grid, source, true);
        }
        return bp;
    }

    /// <summary>
    /// Moves pa one step toward pb; for example (3,7) gives 4, and (5,5) gives 5.
    /// </summary>
    static int LowIterator(int pa, int pb) { return pa < pb ? pa + 1 : pa > pb ? pa - 1 : pa; }
    /// <summary>
    /// Integer line interpolation rounded to nearest: it gives ecx + (pa-edx)*ib/pia. For example
    /// pa-edx=1, ib=1, pia=3 gives (1+1)/3 = 0, and pa-edx=2 gives (2+1)/3 = 1.
    /// </summary>
    static int ZLog(int pa, int pb, int pia, int ib, int edx, int ecx)
    {
        if (ib != 0)
        {
            int a = ((pa - edx) * ib);
            // Half the divisor is added to the absolute value before dividing, so the result
            // rounds to nearest with ties rounded away from zero.
            int b = (Math.Abs(a) + Math.Abs(pia) / 2) / pia;
            if (a < 0)
                b = -b;
            return b + ecx;
        }
        else
            return pb;
    }
}

using System.Collections.Generic;
using System.Diagnostics;

/// <summary>
/// Tuple class. 
/// </summary>
/// <typeparam name="T1">First item type.</typeparam>
/// <typeparam name="T2">Second item type.</typeparam>
internal sealed class CellPair<T1, T2>
{
    /// <summary>
    /// Immutable pair compared by the value of both members.
    /// </summary>
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    private readonly T1 m_cell;

    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    private readonly T2 m_cellHunter;

    [DebuggerHidden]
	public CellPair(T1 cell, T2 cellHunter)
    {
        this.m_cell = cell;
        this.m_cellHunter = cellHunter;
    }

	public T1 cell
    {
        get { return m_cell; }
    }

    public T2 cellHunter
    {
        get { return m_cellHunter; }
    }

    [DebuggerHidden]
	public override string ToString()
    {
        var sb = new System.Text.StringBuilder("{ ");
        sb.Append(cell);
        sb.Append(", ");
        sb.Append(cellHunter);
        sb.Append(" }");
        return sb.ToString();
    }

    /// <summary>
    /// Both cell and cellHunter must match; null members compare equal to null.
    /// </summary>
    [DebuggerHidden]
    public override bool Equals(object obj)
    {
        var other = obj as CellPair<T1, T2>;
        return other != null
            && EqualityComparer<T1>.Default.Equals(m_cell, other.m_cell)
            && EqualityComparer<T2>.Default.Equals(m_cellHunter, other.m_cellHunter);
    }

    [DebuggerHidden]
    public override int GetHashCode()
    {
        // Same multiply-and-add hashing as the other records, with its own seed.
        int hash = 1318608147;
        hash = -1521134295 * hash + EqualityComparer<T1>.Default.GetHashCode(m_cell);
        hash = -1521134295 * hash + EqualityComparer<T2>.Default.GetHashCode(m_cellHunter);
        return hash;
    }
}

using System.Collections.Generic;
using System.Diagnostics;

/// <summary>
/// Tuple class. 
/// </summary>
/// <typeparam name="T1">First item type.</typeparam>
/// <typeparam name="T2">Second item type.</typeparam>
/// <typeparam name="T3">Third item type.</typeparam>
internal sealed class StatusRecord<T1, T2, T3>
{
    /// <summary>
    /// Fields are hidden from the debugger so only the public properties show; the record is
    /// immutable after construction.
    /// </summary>
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    private readonly T1 m_name;

    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    private readonly T2 m_confirmations;

    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    private readonly T3 m_isReady;

    [DebuggerHidden]
	public StatusRecord(T1 name, T2 confirmations, T3 isReady)
    {
        this.m_name = name;
        this.m_confirmations = confirmations;
        this.m_isReady = isReady;
    }

	public T1 name
    {
        get { return m_name; }
    }

    public T2 confirmations
    {
        get { return m_confirmations; }
    }

    public T3 isReady
    {
        get { return m_isReady; }
    }

    /// <summary>
    /// Formats as "{ name, confirmations, isReady }"; null members append nothing, giving e.g. "{ ,
    /// 3, True }".
    /// </summary>
    [DebuggerHidden]
	public override string ToString()
    {
        var sb = new System.Text.StringBuilder("{ ");
        sb.Append(name);
        sb.Append(", ");
        sb.Append(confirmations);
        sb.Append(", ");
        sb.Append(isReady);
        sb.Append(" }");
        return sb.ToString();
    }

    [DebuggerHidden]
    public override bool Equals(object obj)
    {
        // Exact type match is required; equality is by value of all three members, with nulls
        // equal to each other.
        var other = obj as StatusRecord<T1, T2, T3>;
        return other != null
            && EqualityComparer<T1>.Default.Equals(m_name, other.m_name)
            && EqualityComparer<T2>.Default.Equals(m_confirmations, other.m_confirmations)
            && EqualityComparer<T3>.Default.Equals(m_isReady, other.m_isReady);
    }

    /// <summary>
    /// Must stay consistent with Equals so equal records hash alike for dictionary and set use.
    /// </summary>
    [DebuggerHidden]
    public override int GetHashCode()
    {
        // Each member folds in as hash = -1521134295 * hash + memberHash in unchecked int
        // arithmetic; overflow wraps silently. A different seed per record type keeps identical
        // member values from hashing alike across types.
        int hash = 1085269718;
        hash = -1521134295 * hash + EqualityComparer<T1>.Default.GetHashCode(m_name);
        hash = -1521134295 * hash + EqualityComparer<T2>.Default.GetHashCode(m_confirmations);
        hash = -1521134295 * hash + EqualityComparer<T3>.Default.GetHashCode(m_isReady);
        return hash;
    }
}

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

/// <summary>
/// Tuple class. 
/// </summary>
/// <typeparam name="T1">First item type.</typeparam>
/// <typeparam name="T2">Second item type.</typeparam>
internal sealed class UserHunterPair<T1, T2>
{
    /// <summary>
    /// Immutable pair compared by value; the first member is read through GetUser rather than a
    /// property.
    /// </summary>
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    private readonly T1 m_user;

    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    private readonly T2 m_userHunter;

    [DebuggerHidden]
	public UserHunterPair(T1 user, T2 userHunter)
    {
        this.m_user = user;
        this.m_userHunter = userHunter;
    }

	public T1 GetUser()
    {
        return m_user;
    }

    public T2 userHunter
    {
        get { return m_userHunter; }
    }

    [DebuggerHidden]
	public override string ToString()
    {
        var sb = new System.Text.StringBuilder("{ ");
        // Reads the field directly; output is "{ user, userHunter }".
        sb.Append(m_user);
        sb.Append(", ");
        sb.Append(userHunter);
        sb.Append(" }");
        return sb.ToString();
    }

    [DebuggerHidden]
    public override bool Equals(object obj)
    {
        var other = obj as UserHunterPair<T1, T2>;
        return other != null
            && EqualityComparer<T1>.Default.Equals(m_user, other.m_user)
            && EqualityComparer<T2>.Default.Equals(m_userHunter, other.m_userHunter);
    }

    [DebuggerHidden]
    public override int GetHashCode()
    {
        // Same multiply-and-add hashing as the other records, with its own seed.
        int hash = -351006397;
        hash = -1521134295 * hash + EqualityComparer<T1>.Default.GetHashCode(m_user);
        hash = -1521134295 * hash + EqualityComparer<T2>.Default.GetHashCode(m_userHunter);
        return hash;
    }
}

/// <summary>
/// Tuple class. 
/// </summary>
/// <typeparam name="T">First item type.</typeparam>
internal sealed class MessageHolder<T>
{
    /// <summary>
    /// Single-value holder that compares by the value it wraps.
    /// </summary>
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    private readonly T m_msg;

    [DebuggerHidden]
	public MessageHolder(T msg)
    {
        this.m_msg = msg;
    }

	public T msg
    {
        get { return m_msg; }
    }

    [DebuggerHidden]
	public override string ToString()
    {
        // Formats as "{ msg }", or "{  }" when msg is null.
        var sb = new System.Text.StringBuilder("{ ");
        sb.Append(msg);
        sb.Append(" }");
        return sb.ToString();
    }

    [DebuggerHidden]
    public override bool Equals(object obj)
    {
        var other = obj as MessageHolder<T>;
        return other != null
            && EqualityComparer<T>.Default.Equals(m_msg, other.m_msg);
    }

    [DebuggerHidden]
    public override int GetHashCode()
    {
        // Single-member form of the shared hashing scheme.
        int hash = 299153206;
        hash = -1521134295 * hash + EqualityComparer<T>.Default.GetHashCode(m_msg);
        return hash;
    }
}

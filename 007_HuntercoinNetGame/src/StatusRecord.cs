/*
 * Holds three values that are set once in the constructor and never change afterwards. Equality,
 * hashing and the text form all compare or combine the three fields in order.
 */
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
    /// Hides the backing fields in the debugger, so only the properties show.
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

    [DebuggerHidden]
	public override string ToString()
    {
        // For example, ("a", 3, true) gives "{ a, 3, True }", and a null field appends nothing.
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
        // Casting with as yields null for other types, including other generic instantiations, so
        // those compare unequal.
        var other = obj as StatusRecord<T1, T2, T3>;
        return other != null
            && EqualityComparer<T1>.Default.Equals(m_name, other.m_name)
            && EqualityComparer<T2>.Default.Equals(m_confirmations, other.m_confirmations)
            && EqualityComparer<T3>.Default.Equals(m_isReady, other.m_isReady);
    }

    [DebuggerHidden]
    public override int GetHashCode()
    {
        // Each field's hash is folded in by multiply-and-add, and a null field contributes 0.
        // Overflow wraps silently in the default unchecked context.
        int hash = 1085269718;
        hash = -1521134295 * hash + EqualityComparer<T1>.Default.GetHashCode(m_name);
        hash = -1521134295 * hash + EqualityComparer<T2>.Default.GetHashCode(m_confirmations);
        hash = -1521134295 * hash + EqualityComparer<T3>.Default.GetHashCode(m_isReady);
        return hash;
    }
}

using System.Collections.Generic;
using System.Diagnostics;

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

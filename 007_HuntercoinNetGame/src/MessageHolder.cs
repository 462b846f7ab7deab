using System.Collections.Generic;
using System.Diagnostics;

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

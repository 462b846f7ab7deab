/*
 * Immutable two-value tuple with value equality. The constructor stores both values in readonly
 * fields, exposed as First and Second. Equals, GetHashCode and ToString combine the two values in
 * that order, so pairs with the same type arguments and equal parts compare equal and hash alike.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Text;

internal sealed class Pair<T0, T1>
{
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    private readonly T0 first;
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    private readonly T1 second;
    [DebuggerHidden]
    public Pair(T0 first, T1 second)
    {
        this.first = first;
        this.second = second;
    }

    public T0 First
    {
        get
        {
            return this.first;
        }
    }

    public T1 Second
    {
        get
        {
            return this.second;
        }
    }

    [DebuggerHidden]
    public override string ToString()
    {
        // A pair of 1 and "x" renders as ((1), (x)).
        StringBuilder stringBuilder = new StringBuilder("((");
        stringBuilder.Append(this.first);
        stringBuilder.Append("), (");
        stringBuilder.Append(this.second);
        stringBuilder.Append("))");
        return stringBuilder.ToString();
    }

    [DebuggerHidden]
    public override bool Equals(object obj)
    {
        Pair<T0, T1> pair = obj as Pair<T0, T1>;
        return pair != null && EqualityComparer<T0>.Default.Equals(this.first, pair.first) && EqualityComparer<T1>.Default.Equals(this.second, pair.second);
    }

    [DebuggerHidden]
    public override int GetHashCode()
    {
        // Starts from a seed, then multiplies and adds each part's hash in turn. A null part
        // contributes 0, and overflow wraps.
        int num = -1298122051;
        num = -1521134295 * num + EqualityComparer<T0>.Default.GetHashCode(this.first);
        return -1521134295 * num + EqualityComparer<T1>.Default.GetHashCode(this.second);
    }
}

using System;
using System.Collections.Generic;

/// <summary>
/// Builds an IEqualityComparer from two required delegates. Items that compare equal must return
/// equal hash codes, or hashed collections will misbehave.
/// </summary>
public sealed class DelegateEqualityComparer<T> : IEqualityComparer<T>
{
    private readonly Func<T, T, bool> equalsFunc;

    private readonly Func<T, int> hashFunc;

    /// <summary>
    /// With only an equality test every item hashes alike, so hashed callers such as
    /// Enumerable.Except still compare each pair through the test.
    /// </summary>
    public DelegateEqualityComparer(Func<T, T, bool> equals) : this(equals, item => 0)
    {
    }

    public DelegateEqualityComparer(Func<T, T, bool> equals, Func<T, int> getHashCode)
    {
        if (equals == null)
        {
            throw new ArgumentNullException(StringTable.GetString(-1916506981));
        }

        if (getHashCode == null)
        {
            throw new ArgumentNullException(StringTable.GetString(-1916506976));
        }

        equalsFunc = equals;
        hashFunc = getHashCode;
    }

    public bool Equals(T x, T y)
    {
        return equalsFunc(x, y);
    }

    public int GetHashCode(T obj)
    {
        return hashFunc(obj);
    }
}

/*
 * Immutable holder of five generic values (cellAmount, cellX, cellY, selectedHunter and hunters)
 * with value equality. The constructor stores each argument in a readonly field, and the
 * properties only read those fields back. Equals, GetHashCode and ToString each walk the five
 * fields in the same declared order, so two instances built from equal arguments compare equal and
 * hash alike. The debugger attributes hide the backing fields and step over the generated members.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Text;

internal sealed class CellSelection<T0, T1, T2, T3, T4>
{
    /// <summary>
    /// Hidden from debugger variable views, so each value shows only through its same-named
    /// property.
    /// </summary>
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    private readonly T0 _cellAmount;
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    private readonly T1 _cellX;
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    private readonly T2 _cellY;
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    private readonly T3 _selectedHunter;
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    private readonly T4 _hunters;
    [DebuggerHidden]
    public CellSelection(T0 cellAmount, T1 cellX, T2 cellY, T3 selectedHunter, T4 hunters)
    {
        this._cellAmount = cellAmount;
        this._cellX = cellX;
        this._cellY = cellY;
        this._selectedHunter = selectedHunter;
        this._hunters = hunters;
    }

    public T0 cellAmount
    {
        get
        {
            return this._cellAmount;
        }
    }

    public T1 cellX
    {
        get
        {
            return this._cellX;
        }
    }

    public T2 cellY
    {
        get
        {
            return this._cellY;
        }
    }

    public T3 selectedHunter
    {
        get
        {
            return this._selectedHunter;
        }
    }

    public T4 hunters
    {
        get
        {
            return this._hunters;
        }
    }

    [DebuggerHidden]
    public override string ToString()
    {
        // Wraps each field in parentheses inside an outer pair: fields 2, 5, 7, a and b render as
        // ((2), (5), (7), (a), (b)). A null field adds nothing between its parentheses.
        StringBuilder stringBuilder = new StringBuilder("((");
        stringBuilder.Append(this._cellAmount);
        stringBuilder.Append("), (");
        stringBuilder.Append(this._cellX);
        stringBuilder.Append("), (");
        stringBuilder.Append(this._cellY);
        stringBuilder.Append("), (");
        stringBuilder.Append(this._selectedHunter);
        stringBuilder.Append("), (");
        stringBuilder.Append(this._hunters);
        stringBuilder.Append("))");
        return stringBuilder.ToString();
    }

    [DebuggerHidden]
    public override bool Equals(object obj)
    {
        // as yields null for null or for any object that is not this exact closed generic type, so
        // those compare unequal. Otherwise every field pair must match under its type's default
        // comparer, which treats two nulls as equal.
        CellSelection<T0, T1, T2, T3, T4> selection = obj as CellSelection<T0, T1, T2, T3, T4>;
        return selection != null && EqualityComparer<T0>.Default.Equals(this._cellAmount, selection._cellAmount) && EqualityComparer<T1>.Default.Equals(this._cellX, selection._cellX) && EqualityComparer<T2>.Default.Equals(this._cellY, selection._cellY) && EqualityComparer<T3>.Default.Equals(this._selectedHunter, selection._selectedHunter) && EqualityComparer<T4>.Default.Equals(this._hunters, selection._hunters);
    }

    [DebuggerHidden]
    public override int GetHashCode()
    {
        // Starts from a fixed seed, then for each field in declared order multiplies the running
        // value by a fixed constant and adds that field's hash. Arithmetic wraps on overflow in
        // the default unchecked context, and a null field contributes 0, so instances that are
        // equal under Equals hash alike.
        int num = 942572804;
        num = -1521134295 * num + EqualityComparer<T0>.Default.GetHashCode(this._cellAmount);
        num = -1521134295 * num + EqualityComparer<T1>.Default.GetHashCode(this._cellX);
        num = -1521134295 * num + EqualityComparer<T2>.Default.GetHashCode(this._cellY);
        num = -1521134295 * num + EqualityComparer<T3>.Default.GetHashCode(this._selectedHunter);
        return -1521134295 * num + EqualityComparer<T4>.Default.GetHashCode(this._hunters);
    }
}

using System.Collections.Generic;
using System.Diagnostics;
using System.Text;

/// <summary>
/// An immutable record of fourteen values with value equality. Two instances are equal only when
/// every field is equal under its type's default comparer.
/// </summary>
internal sealed class HunterDetails<T0, T1, T2, T3, T4, T5, T6, T7, T8, T9, T10, T11, T12, T13>
{
    /// <summary>
    /// Backing fields are hidden from the debugger; the public properties below show the same
    /// values.
    /// </summary>
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    private readonly T0 isGeneralValue;

    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    private readonly T1 colorValue;

    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    private readonly T2 nameValue;

    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    private readonly T3 enemiesNearValue;

    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    private readonly T4 isMovingValue;

    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    private readonly T5 pathLenValue;

    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    private readonly T6 isReadyValue;

    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    private readonly T7 queuedDestructValue;

    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    private readonly T8 queuedMoveValue;

    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    private readonly T9 queuedPathLenValue;

    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    private readonly T10 showPathValue;

    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    private readonly T11 pathColorValue;

    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    private readonly T12 behavioursValue;

    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    private readonly T13 behavioursDisabledValue;

    /// <summary>
    /// Stores the fourteen values in order with no validation. A mutable argument, such as a list,
    /// stays shared with the caller.
    /// </summary>
    [DebuggerHidden]
    public HunterDetails(T0 isGeneral, T1 color, T2 name, T3 enemiesNear, T4 isMoving, T5 pathLen, T6 isReady, T7 queuedDestruct, T8 queuedMove, T9 queuedPathLen, T10 showPath, T11 pathColor, T12 behaviours, T13 behavioursDisabled)
    {
        this.isGeneralValue = isGeneral;
        this.colorValue = color;
        this.nameValue = name;
        this.enemiesNearValue = enemiesNear;
        this.isMovingValue = isMoving;
        this.pathLenValue = pathLen;
        this.isReadyValue = isReady;
        this.queuedDestructValue = queuedDestruct;
        this.queuedMoveValue = queuedMove;
        this.queuedPathLenValue = queuedPathLen;
        this.showPathValue = showPath;
        this.pathColorValue = pathColor;
        this.behavioursValue = behaviours;
        this.behavioursDisabledValue = behavioursDisabled;
    }

    public T0 isGeneral
    {
        get
        {
            return this.isGeneralValue;
        }
    }

    public T1 color
    {
        get
        {
            return this.colorValue;
        }
    }

    public T2 name
    {
        get
        {
            return this.nameValue;
        }
    }

    public T3 enemiesNear
    {
        get
        {
            return this.enemiesNearValue;
        }
    }

    public T4 isMoving
    {
        get
        {
            return this.isMovingValue;
        }
    }

    public T5 pathLen
    {
        get
        {
            return this.pathLenValue;
        }
    }

    public T6 isReady
    {
        get
        {
            return this.isReadyValue;
        }
    }

    public T7 queuedDestruct
    {
        get
        {
            return this.queuedDestructValue;
        }
    }

    public T8 queuedMove
    {
        get
        {
            return this.queuedMoveValue;
        }
    }

    public T9 queuedPathLen
    {
        get
        {
            return this.queuedPathLenValue;
        }
    }

    public T10 showPath
    {
        get
        {
            return this.showPathValue;
        }
    }

    public T11 pathColor
    {
        get
        {
            return this.pathColorValue;
        }
    }

    public T12 behaviours
    {
        get
        {
            return this.behavioursValue;
        }
    }

    public T13 behavioursDisabled
    {
        get
        {
            return this.behavioursDisabledValue;
        }
    }

    [DebuggerHidden]
    public override string ToString()
    {
        // Each value is preceded by a separator from StringTable, and one more is appended at the
        // end. A new field needs both its separator and its value, in field order.
        StringBuilder stringBuilder = new StringBuilder(StringTable.GetString(-1916526645));
        stringBuilder.Append(this.isGeneralValue);
        stringBuilder.Append(StringTable.GetString(-1916526640));
        stringBuilder.Append(this.colorValue);
        stringBuilder.Append(StringTable.GetString(-1916526623));
        stringBuilder.Append(this.nameValue);
        stringBuilder.Append(StringTable.GetString(-1916527813));
        stringBuilder.Append(this.enemiesNearValue);
        stringBuilder.Append(StringTable.GetString(-1916527678));
        stringBuilder.Append(this.isMovingValue);
        stringBuilder.Append(StringTable.GetString(-1916526948));
        stringBuilder.Append(this.pathLenValue);
        stringBuilder.Append(StringTable.GetString(-1916527634));
        stringBuilder.Append(this.isReadyValue);
        stringBuilder.Append(StringTable.GetString(-1916527869));
        stringBuilder.Append(this.queuedDestructValue);
        stringBuilder.Append(StringTable.GetString(-1916527482));
        stringBuilder.Append(this.queuedMoveValue);
        stringBuilder.Append(StringTable.GetString(-1916527623));
        stringBuilder.Append(this.queuedPathLenValue);
        stringBuilder.Append(StringTable.GetString(-1916526929));
        stringBuilder.Append(this.showPathValue);
        stringBuilder.Append(StringTable.GetString(-1916526917));
        stringBuilder.Append(this.pathColorValue);
        stringBuilder.Append(StringTable.GetString(-1916527742));
        stringBuilder.Append(this.behavioursValue);
        stringBuilder.Append(StringTable.GetString(-1916527704));
        stringBuilder.Append(this.behavioursDisabledValue);
        stringBuilder.Append(StringTable.GetString(-1916526748));
        return stringBuilder.ToString();
    }

    [DebuggerHidden]
    public override bool Equals(object obj)
    {
        // The as-cast gives null for another type, or for this type with other type arguments, so
        // such objects compare unequal rather than throwing.
        HunterDetails<T0, T1, T2, T3, T4, T5, T6, T7, T8, T9, T10, T11, T12, T13> other = obj as HunterDetails<T0, T1, T2, T3, T4, T5, T6, T7, T8, T9, T10, T11, T12, T13>;
        // Stops at the first unequal field. EqualityComparer.Default treats two nulls as equal,
        // and reference-type fields compare by reference unless their type overrides Equals.
        return other != null && EqualityComparer<T0>.Default.Equals(this.isGeneralValue, other.isGeneralValue) && EqualityComparer<T1>.Default.Equals(this.colorValue, other.colorValue) && EqualityComparer<T2>.Default.Equals(this.nameValue, other.nameValue) && EqualityComparer<T3>.Default.Equals(this.enemiesNearValue, other.enemiesNearValue) && EqualityComparer<T4>.Default.Equals(this.isMovingValue, other.isMovingValue) && EqualityComparer<T5>.Default.Equals(this.pathLenValue, other.pathLenValue) && EqualityComparer<T6>.Default.Equals(this.isReadyValue, other.isReadyValue) && EqualityComparer<T7>.Default.Equals(this.queuedDestructValue, other.queuedDestructValue) && EqualityComparer<T8>.Default.Equals(this.queuedMoveValue, other.queuedMoveValue) && EqualityComparer<T9>.Default.Equals(this.queuedPathLenValue, other.queuedPathLenValue) && EqualityComparer<T10>.Default.Equals(this.showPathValue, other.showPathValue) && EqualityComparer<T11>.Default.Equals(this.pathColorValue, other.pathColorValue) && EqualityComparer<T12>.Default.Equals(this.behavioursValue, other.behavioursValue) && EqualityComparer<T13>.Default.Equals(this.behavioursDisabledValue, other.behavioursDisabledValue);
    }

    [DebuggerHidden]
    public override int GetHashCode()
    {
        // Each field is folded in by multiplying and adding in declaration order, so reordering
        // the fields changes the hash while Equals stays the same.
        int num = -1927721624;
        // The multiply overflows and wraps in the default unchecked context instead of throwing; a
        // null field hashes to 0.
        num = -1521134295 * num + EqualityComparer<T0>.Default.GetHashCode(this.isGeneralValue);
        num = -1521134295 * num + EqualityComparer<T1>.Default.GetHashCode(this.colorValue);
        num = -1521134295 * num + EqualityComparer<T2>.Default.GetHashCode(this.nameValue);
        num = -1521134295 * num + EqualityComparer<T3>.Default.GetHashCode(this.enemiesNearValue);
        num = -1521134295 * num + EqualityComparer<T4>.Default.GetHashCode(this.isMovingValue);
        num = -1521134295 * num + EqualityComparer<T5>.Default.GetHashCode(this.pathLenValue);
        num = -1521134295 * num + EqualityComparer<T6>.Default.GetHashCode(this.isReadyValue);
        num = -1521134295 * num + EqualityComparer<T7>.Default.GetHashCode(this.queuedDestructValue);
        num = -1521134295 * num + EqualityComparer<T8>.Default.GetHashCode(this.queuedMoveValue);
        num = -1521134295 * num + EqualityComparer<T9>.Default.GetHashCode(this.queuedPathLenValue);
        num = -1521134295 * num + EqualityComparer<T10>.Default.GetHashCode(this.showPathValue);
        num = -1521134295 * num + EqualityComparer<T11>.Default.GetHashCode(this.pathColorValue);
        num = -1521134295 * num + EqualityComparer<T12>.Default.GetHashCode(this.behavioursValue);
        // Equal instances hash alike only because Equals and GetHashCode use the same comparers
        // over the same fourteen fields; a field added to one must be added to the other.
        return -1521134295 * num + EqualityComparer<T13>.Default.GetHashCode(this.behavioursDisabledValue);
    }
};

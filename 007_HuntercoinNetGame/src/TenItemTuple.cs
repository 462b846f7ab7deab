/*
 * Holds ten values of independent generic types that are fixed at construction and readable only
 * through get-only properties. ToString, Equals and GetHashCode all visit the ten values in the
 * same order, from color through hunter. Because equality and hashing both use
 * EqualityComparer<T>.Default for every position, two tuples that compare equal always produce the
 * same hash, which makes instances usable as dictionary or set keys.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Text;

        /// <summary>
        ///     Immutable record with value equality holding the values
        ///     color, name, amount, life, pending, hasBehaviours,
        ///     behavioursDisabled, poison, rewardAddress and hunter.
        /// </summary>
        internal sealed class TenItemTuple<T0, T1, T2, T3, T4, T5, T6, T7, T8, T9>



{



    /// <summary>
    /// Each backing field is hidden from the debugger's variable list so values are shown once,
    /// through the matching property.
    /// </summary>
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]



    private readonly T0 colorValue;



    [DebuggerBrowsable(DebuggerBrowsableState.Never)]



    private readonly T1 nameValue;



    [DebuggerBrowsable(DebuggerBrowsableState.Never)]



    private readonly T2 amountValue;



    [DebuggerBrowsable(DebuggerBrowsableState.Never)]



    private readonly T3 lifeValue;



    [DebuggerBrowsable(DebuggerBrowsableState.Never)]



    private readonly T4 pendingValue;



    [DebuggerBrowsable(DebuggerBrowsableState.Never)]



    private readonly T5 hasBehavioursValue;



    [DebuggerBrowsable(DebuggerBrowsableState.Never)]



    private readonly T6 behavioursDisabledValue;



    [DebuggerBrowsable(DebuggerBrowsableState.Never)]



    private readonly T7 poisonValue;



    [DebuggerBrowsable(DebuggerBrowsableState.Never)]



    private readonly T8 rewardAddressValue;



    [DebuggerBrowsable(DebuggerBrowsableState.Never)]



    private readonly T9 hunterValue;



    /// <summary>
    /// Parameters map one to one onto the fields in declaration order; no argument is checked, so
    /// nulls are stored as given.
    /// </summary>
    [DebuggerHidden]
    public TenItemTuple(T0 color, T1 name, T2 amount, T3 life, T4 pending, T5 hasBehaviours, T6 behavioursDisabled, T7 poison, T8 rewardAddress, T9 hunter)
    {
        colorValue = color;
        nameValue = name;
        amountValue = amount;
        lifeValue = life;
        pendingValue = pending;
        hasBehavioursValue = hasBehaviours;
        behavioursDisabledValue = behavioursDisabled;
        poisonValue = poison;
        rewardAddressValue = rewardAddress;
        hunterValue = hunter;
    }



    public T0 color



    {



        get



        {



            return colorValue;
        }
    }



    public T1 name



    {



        get



        {



            return nameValue;
        }
    }



    public T2 amount



    {



        get



        {



            return amountValue;
        }
    }



    public T3 life



    {



        get



        {



            return lifeValue;
        }
    }



    public T4 pending



    {



        get



        {



            return pendingValue;
        }
    }



    public T5 hasBehaviours



    {



        get



        {



            return hasBehavioursValue;
        }
    }



    public T6 behavioursDisabled



    {



        get



        {



            return behavioursDisabledValue;
        }
    }



    public T7 poison



    {



        get



        {



            return poisonValue;
        }
    }



    public T8 rewardAddress



    {



        get



        {



            return rewardAddressValue;
        }
    }



    public T9 hunter



    {



        get



        {



            return hunterValue;
        }
    }



    [DebuggerHidden]
    public override string ToString()
    {
        StringBuilder builder;
        // The builder starts with a fixed table string, then alternates values and table
        // separators and closes with a final table string. A null value appends nothing, leaving
        // its slot empty.
        builder = new StringBuilder(StringTable.xd(-1916526723));




        builder.Append(colorValue);




        builder.Append(StringTable.xd(-1916526623));




        builder.Append(nameValue);




        builder.Append(StringTable.xd(-1916526719));




        builder.Append(amountValue);




        builder.Append(StringTable.xd(-1916526607));




        builder.Append(lifeValue);




        builder.Append(StringTable.xd(-1916528039));




        builder.Append(pendingValue);




        builder.Append(StringTable.xd(-1916528028));




        builder.Append(hasBehavioursValue);




        builder.Append(StringTable.xd(-1916527704));




        builder.Append(behavioursDisabledValue);




        builder.Append(StringTable.xd(-1916526983));




        builder.Append(poisonValue);




        builder.Append(StringTable.xd(-1916528115));




        builder.Append(rewardAddressValue);




        builder.Append(StringTable.xd(-1916526862));




        builder.Append(hunterValue);




        builder.Append(StringTable.xd(-1916526748));




        return builder.ToString();
    }




    [DebuggerHidden]
    public override bool Equals(object obj)
    {




        TenItemTuple<T0, T1, T2, T3, T4, T5, T6, T7, T8,
        T9
        > other;
        // Only an object of this exact closed generic type passes the cast; anything else,
        // including null, makes Equals return false.
        other = obj as TenItemTuple<T0, T1, T2, T3, T4,
            T5, T6, T7, T8,
            T9
            >;




        // The && chain stops at the first position that differs, so later values are not compared
        // once one has failed.
        return other != null && EqualityComparer<T0>.Default.Equals(colorValue, other.colorValue) && EqualityComparer<T1>.Default.Equals(nameValue, other.nameValue) && EqualityComparer<T2>.Default.Equals(amountValue, other.amountValue) && EqualityComparer<T3>.Default.Equals(lifeValue, other.lifeValue) && EqualityComparer<T4>.Default.Equals(pendingValue, other.pendingValue) && EqualityComparer<T5>.Default.Equals(hasBehavioursValue, other.hasBehavioursValue) && EqualityComparer<T6>.Default.Equals(behavioursDisabledValue, other.behavioursDisabledValue) && EqualityComparer<T7>.Default.Equals(poisonValue, other.poisonValue) && EqualityComparer<T8>.Default.Equals(rewardAddressValue, other.rewardAddressValue) && EqualityComparer<T9>.Default.Equals(hunterValue, other.hunterValue);
    }




    [DebuggerHidden]
    public override int GetHashCode()
    {




        int hash;
        // The seed is then mixed with all ten hashes in field order: each step multiplies by
        // -1521134295 and adds the next hash. Overflow wraps around under C#'s default unchecked
        // arithmetic. Swapping two values therefore usually changes the result.
        hash = 909725823;




        hash = -1521134295 * hash + EqualityComparer<T0>.Default.GetHashCode(colorValue);




        hash = -1521134295 * hash + EqualityComparer<T1>.Default.GetHashCode(nameValue);




        hash = -1521134295 * hash + EqualityComparer<T2>.Default.GetHashCode(amountValue);




        hash = -1521134295 * hash + EqualityComparer<T3>.Default.GetHashCode(lifeValue);




        hash = -1521134295 * hash + EqualityComparer<T4>.Default.GetHashCode(pendingValue);




        hash = -1521134295 * hash + EqualityComparer<T5>.Default.GetHashCode(hasBehavioursValue);




        hash = -1521134295 * hash + EqualityComparer<T6>.Default.GetHashCode(behavioursDisabledValue);




        hash = -1521134295 * hash + EqualityComparer<T7>.Default.GetHashCode(poisonValue);




        hash = -1521134295 * hash + EqualityComparer<T8>.Default.GetHashCode(rewardAddressValue);




        // EqualityComparer<T>.Default gives a null value the hash 0, so null positions still take
        // part in the result.
        hash = -1521134295 * hash + EqualityComparer<T9>.Default.GetHashCode(hunterValue);




        return hash;
    }
}

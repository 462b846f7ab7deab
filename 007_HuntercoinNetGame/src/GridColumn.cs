/*
 * Holds five values of independent generic types (field, label, width, sortable, template) that
 * are set once in the constructor and exposed through read-only properties. Equals and GetHashCode
 * both walk the five values in the same order with EqualityComparer<T>.Default, so instances that
 * compare equal also hash equal and can serve as dictionary keys. ToString writes the values
 * between fixed table strings.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Text;

        /// <summary>
        ///     Immutable record with value equality holding the values
        ///     field, label, width, sortable and template.
        /// </summary>
        internal sealed class GridColumn<T0, T1, T2, T3, T4>



{



    /// <summary>
    /// Backing fields are hidden from the debugger's variable view; the same values appear through
    /// the properties below.
    /// </summary>
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]



    private readonly T0 fieldValue;



    [DebuggerBrowsable(DebuggerBrowsableState.Never)]



    private readonly T1 labelValue;



    [DebuggerBrowsable(DebuggerBrowsableState.Never)]



    private readonly T2 widthValue;



    [DebuggerBrowsable(DebuggerBrowsableState.Never)]



    private readonly T3 sortableValue;



    [DebuggerBrowsable(DebuggerBrowsableState.Never)]



    private readonly T4 templateValue;



    /// <summary>
    /// DebuggerHidden keeps the debugger from stepping into this constructor and the overrides
    /// marked the same way.
    /// </summary>
    [DebuggerHidden]
    public GridColumn(T0 field, T1 label, T2 width, T3 sortable, T4 template)
    {
        fieldValue = field;
        labelValue = label;
        widthValue = width;
        sortableValue = sortable;
        templateValue = template;
    }



    public T0 field



    {



        get



        {



            return fieldValue;
        }
    }



    public T1 label



    {



        get



        {



            return labelValue;
        }
    }



    public T2 width



    {



        get



        {



            return widthValue;
        }
    }



    public T3 sortable



    {



        get



        {



            return sortableValue;
        }
    }



    public T4 template



    {



        get



        {



            return templateValue;
        }
    }



    [DebuggerHidden]
    public override string ToString()
    {
        StringBuilder builder;
        // Append(object) writes nothing for null, so a null value shows as an empty slot between
        // its separators.
        builder = new StringBuilder(StringTable.xd(-1916528816));




        builder.Append(fieldValue);




        builder.Append(StringTable.xd(-1916528799));




        builder.Append(labelValue);




        builder.Append(StringTable.xd(-1916528782));




        builder.Append(widthValue);




        builder.Append(StringTable.xd(-1916528893));




        builder.Append(sortableValue);




        builder.Append(StringTable.xd(-1916528849));




        builder.Append(templateValue);




        builder.Append(StringTable.xd(-1916526748));




        return builder.ToString();
    }




    [DebuggerHidden]
    public override bool Equals(object obj)
    {




        GridColumn<T0, T1, T2, T3,
            T4> other;
        // The as cast succeeds only for the same closed generic type, so a column with other type
        // arguments is never equal. The class is sealed, so no subclass can pass either.
        other = obj as GridColumn<T0, T1, T2, T3,
            T4>;




        // EqualityComparer<T>.Default handles null values, so two columns with null in the same
        // position compare equal there.
        return other != null && EqualityComparer<T0>.Default.Equals(fieldValue, other.fieldValue) && EqualityComparer<T1>.Default.Equals(labelValue, other.labelValue) && EqualityComparer<T2>.Default.Equals(widthValue, other.widthValue) && EqualityComparer<T3>.Default.Equals(sortableValue, other.sortableValue) && EqualityComparer<T4>.Default.Equals(templateValue, other.templateValue);
    }




    [DebuggerHidden]
    public override int GetHashCode()
    {




        int hash;
        // Each step multiplies the running value by -1521134295 and adds the next value's hash;
        // overflow wraps under C#'s default unchecked arithmetic rather than throwing.
        hash = 622738754;




        hash = -1521134295 * hash + EqualityComparer<T0>.Default.GetHashCode(fieldValue);




        hash = -1521134295 * hash + EqualityComparer<T1>.Default.GetHashCode(labelValue);




        hash = -1521134295 * hash + EqualityComparer<T2>.Default.GetHashCode(widthValue);




        hash = -1521134295 * hash + EqualityComparer<T3>.Default.GetHashCode(sortableValue);




        hash = -1521134295 * hash + EqualityComparer<T4>.Default.GetHashCode(templateValue);




        return hash;
    }
}

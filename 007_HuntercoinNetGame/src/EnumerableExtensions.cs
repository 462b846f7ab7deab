using System;
using System.Collections.Generic;

public static class EnumerableExtensions {
    /// <summary>
    /// Elements are removed when the predicate says they match an element of second.
    /// Enumerable.Except also drops duplicates within first.
    /// </summary>
    public static IEnumerable<TSource> ExceptByPredicate<TSource>(this IEnumerable<TSource> first, IEnumerable<TSource> second, Func<TSource, TSource, bool> comparer) {
        return System.Linq.Enumerable.Except(first, second, new DelegateEqualityComparer<TSource>(comparer));
    }
}

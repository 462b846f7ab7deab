/*
 * Clamp returns min below the range, max above it, and otherwise the value itself; for example,
 * 12.Clamp(0, 10) gives 10.
 */
using System;

namespace System
{
    public static class StructIComparable_Extensions
    {
        public static T Clamp<T>(this T val, T min, T max) where T : struct, IComparable<T>
        {
            if (val.CompareTo(min) < 0) return min;
            if (val.CompareTo(max) > 0) return max;
            return val;
        }
    }
} 

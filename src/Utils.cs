/*
 * Provides a comparer that lets sorted collections hold equal keys, and a base-type walk that
 * matches open generics.
 */
using System;
using System.Collections.Generic;

namespace norneVik.Rhino.SnappingGecko
{
    public class EqualityComparer<T> : IComparer<T> where T : IComparable
    {
        public int Compare(T x, T y)
        {
            int cmp = x.CompareTo(y);
            // Ties return 1, never 0, so SortedList.Add treats equal keys as distinct and does not
            // throw for duplicates.
            return (cmp != 0) ? cmp : 1;
        }
    }
    public static class Utils
    {
        public static bool IsSubclassOfRawGeneric(Type generic, Type toCheck)
        {
            // Checks toCheck itself first, then each base type up to object.
            while (toCheck != null && toCheck != typeof(object))
            {
                var cur = toCheck.IsGenericType ? toCheck.GetGenericTypeDefinition() : toCheck;
                if (generic == cur)
                {
                    return true;
                }
                toCheck = toCheck.BaseType;
            }
            return false;
        }
    }
}

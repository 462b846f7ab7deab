/*
 * Returns a list's first element, or default(T) when the list is empty, and throws
 * ArgumentNullException for a null list.
 */
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;

        /// <summary>
        ///     Helper methods for lists.
        /// </summary>
        [StructLayout(LayoutKind.Auto, CharSet = CharSet.Auto)]
        internal static class ListHelpers
{

    internal static T FirstOrDefault<T>(List<T> list)
    {



        if (list == null)



        {
            throw new ArgumentNullException();
        }



        if (list.Count > 0)



        {



            return list[0];
        }



        // An empty List<int> yields 0; an empty List<string> yields null.
        return default(T);
    }
}

using System.Collections.Generic;

namespace JALNERO.Core.Extensions
{
    public static class ListExtensions
    {
        /// <summary>
        /// Moves the item at index to the front of the list, shifting the ones before it back by
        /// one. For example MoveToTop(Count - 1) turns {a,b,c} into {c,a,b}.
        /// </summary>
        public static void MoveToTop<T>(this List<T> list, int index)
        {
            T item = list[index];
            list.RemoveAt(index);
            list.Insert(0, item);
        }

        /// <summary>
        /// Removes from the list every item that is also in toRemove.
        /// </summary>
        public static void CullList<T>(this List<T> list, List<T> toRemove)
        {
            list.RemoveAll(x => toRemove.Contains(x));
        }
    }
}

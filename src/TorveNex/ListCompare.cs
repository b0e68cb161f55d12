/*
 * Checks whether two sequences hold the same items with the same counts, in any order.
 */
using System.Collections.Generic;
using System.Linq;

namespace TorveNex
{
    public class ListCompare
    {
        public static bool ScrambledEquals<T>(IEnumerable<T> list1, IEnumerable<T> list2)
        {
            var cnt = new Dictionary<T, int>();
            foreach (T s in list1)
            {
                if (cnt.ContainsKey(s))
                {
                    cnt[s]++;
                }
                else
                {
                    cnt.Add(s, 1);
                }
            }
            foreach (T s in list2)
            {
                if (cnt.ContainsKey(s))
                {
                    cnt[s]--;
                }
                else
                {
                    return false;
                }
            }
            // Example: [a,a,b] against [a,b,b] ends with a at 1 and b at -1, so the result is
            // false; an item missing from the first sequence returns false at once.
            return cnt.Values.All(c => c == 0);
        }
    }
}

using System.Collections.Generic;

namespace JALNERO.Utility {
    public static class ListShuffle {
        /// <summary>
        /// Shuffles the list in place (Fisher-Yates), using the engine's random numbers.
        /// </summary>
        public static void DoShuffle<T>(this List<T> list) {
            for (int i = list.Count - 1; i > 0; i--) {
                int j = UnityEngine.Random.Range(0, i + 1);
                T tmp = list[i];
                list[i] = list[j];
                list[j] = tmp;
            }
        }
    }
}

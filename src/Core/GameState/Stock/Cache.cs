/*
 * Stores result lists under string keys so a search saved once can be fetched again until purge or
 * init empties the dictionary. init also clears the public list, which is held apart from the
 * keyed results.
 */
using System.Collections.Generic;

namespace JALNERO.Core.GameState.Stock

{
    public class Cache<T>
    {
        private Dictionary<string, IList<T>> cachedSearches = new Dictionary<string, IList<T>>();
        public List<T> list = new List<T>();
        
        public Cache()
        {
            cachedSearches = new Dictionary<string, IList<T>>();
        }

        public bool isCached(string cacheKey)
        {
            return cachedSearches.ContainsKey(cacheKey);
        }

        public IList<T> fetch(string cacheKey)
        {
            if (cachedSearches.ContainsKey(cacheKey)) 
                return cachedSearches[cacheKey];
            return null;
        }

        public void init()
        {
            purge();
            list.Clear();
        }

        public void purge()
        {
            cachedSearches.Clear();
        }

        /// <summary>
        /// Saving under a key that already exists replaces the stored list instead of throwing.
        /// </summary>
        public void save(string cacheKey, IList<T> data)
        {
            if (!cachedSearches.ContainsKey(cacheKey))
                cachedSearches.Add(cacheKey, data);
            else
                cachedSearches[cacheKey] = data;
        }
    }
}

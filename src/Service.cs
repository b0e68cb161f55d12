/*
 * Lazy singleton per type T: each T has its own static instance, and Init drops it so the next
 * GetInstance builds a new one.
 */
using UnityEngine;

namespace JALNERO
{
    public abstract class Service<T>
       where T : class, new()
    {
        private static T _instance;

        public static void Init()
        {
            Debug.Log("Service reset");
            _instance = null;
        }

        public static T GetInstance()
        {
            if (_instance == null)
            {
                _instance = new T();
            }
            return _instance;
        }
    }
}

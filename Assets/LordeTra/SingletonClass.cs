/*
 * Gives each type T one lazily created instance through _Instance, made with new T() on first
 * access and reused on every later access.
 */
using UnityEngine;

namespace LordeTra
{
    public class SingletonClass<T> where T : new()
    {
        private static T _me = default(T);
        public static T _Instance
        {
            get
            {
                if (_me == null)
                {
                    _me = new T();
                }

                return _me;
            }
        }
    }
}

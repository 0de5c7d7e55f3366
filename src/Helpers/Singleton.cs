using System;
using System.Collections.Concurrent;

namespace ThunderboltControlApp.Helpers
{
    /// <summary>
    /// One instance per T, made on first use.
    /// </summary>
    internal static class Singleton<T> where T : new()
    {
        private static readonly ConcurrentDictionary<Type, T> _instances = new ConcurrentDictionary<Type, T>();

        public static T Instance => _instances.GetOrAdd(typeof(T), (t) => new T());
    }
}

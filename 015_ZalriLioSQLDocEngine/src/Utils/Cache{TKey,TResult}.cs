using System;
using System.Collections.Generic;

namespace ZalriLio.SQLDoc.Engine.Utils
{
    /// <summary>
    /// Remembers what a loader returns for each set of arguments, so each is loaded once.
    /// </summary>
    internal class Cache<TKey, TResult>
    {
        private readonly Func<TKey, TResult> m_Loader;
        private readonly Dictionary<TKey, TResult> m_Results = new Dictionary<TKey, TResult>();

        public Cache(Func<TKey, TResult> loader)
        {
            m_Loader = loader;
        }

        public TResult Get(TKey key)
        {
            // A null key makes the dictionary lookup throw.
            lock (m_Results)
            {
                TResult result;
                if (m_Results.TryGetValue(key, out result))
                {
                    return result;
                }
            }
            // Loading happens outside the lock. Two callers on one new key may both load it, and
            // the later store wins.
            TResult loaded = m_Loader(key);
            lock (m_Results)
            {
                m_Results[key] = loaded;
            }
            return loaded;
        }
    }
}

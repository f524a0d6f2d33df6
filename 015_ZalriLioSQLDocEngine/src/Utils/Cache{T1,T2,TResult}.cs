using System;
using System.Collections.Generic;

namespace ZalriLio.SQLDoc.Engine.Utils
{
    /// <summary>
    /// Remembers what a loader returns for each set of arguments, so each is loaded once.
    /// </summary>
    internal class Cache<T1, T2, TResult>
    {
        private readonly Func<T1, T2, TResult> m_Loader;
        private readonly Dictionary<Tuple<T1, T2>, TResult> m_Results = new Dictionary<Tuple<T1, T2>, TResult>();

        public Cache(Func<T1, T2, TResult> loader)
        {
            m_Loader = loader;
        }

        public TResult Get(T1 arg1, T2 arg2)
        {
            // The Tuple key itself is never null, even when both arguments are.
            var key = Tuple.Create(arg1, arg2);
            lock (m_Results)
            {
                TResult result;
                if (m_Results.TryGetValue(key, out result))
                {
                    return result;
                }
            }
            // The lock is not held while loading. A duplicate load of one key keeps the later
            // result.
            TResult loaded = m_Loader(arg1, arg2);
            lock (m_Results)
            {
                m_Results[key] = loaded;
            }
            return loaded;
        }
    }
}

using System;
using System.Collections.Generic;

namespace ZalriLio.DLMAutomation.Shared.Session
{
    /// <summary>
    /// Keeps values by key in memory. StaticInstance lives as long as the process, so it holds
    /// what every cmdlet of one PowerShell session shares.
    /// </summary>
    public sealed class SessionStore : ISessionStore
    {
        public static readonly SessionStore StaticInstance = new SessionStore();

        private readonly Dictionary<string, object> _values = new Dictionary<string, object>();

        /// <summary>
        /// A value stored under another type counts as absent.
        /// </summary>
        public bool TryGetValue<T>(string key, out T value)
        {
            Guard.ArgumentNotNull(key, nameof(key));

            lock (_values)
            {
                object stored;
                if (_values.TryGetValue(key, out stored) && stored is T)
                {
                    value = (T) stored;
                    return true;
                }
            }
            value = default(T);
            return false;
        }

        public void SetValue<T>(string key, T value)
        {
            Guard.ArgumentNotNull(key, nameof(key));

            lock (_values)
            {
                _values[key] = value;
            }
        }

        /// <summary>
        /// The factory runs under the lock, so two callers at once never both create the value.
        /// </summary>
        public T GetOrCreateValue<T>(string key, Func<T> valueFactory)
        {
            Guard.ArgumentNotNull(key, nameof(key));
            Guard.ArgumentNotNull(valueFactory, nameof(valueFactory));

            lock (_values)
            {
                T value;
                if (!TryGetValue(key, out value))
                {
                    value = valueFactory();
                    _values[key] = value;
                }
                return value;
            }
        }
    }
}

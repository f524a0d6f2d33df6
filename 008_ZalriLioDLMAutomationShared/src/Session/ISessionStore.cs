using System;

namespace ZalriLio.DLMAutomation.Shared.Session
{
    /// <summary>
    /// Stores objects related to the current powershell session
    /// </summary>
    public interface ISessionStore
    {
        bool TryGetValue<T>(string key, out T value);

        void SetValue<T>(string key, T value);

        /// <summary>
        /// Returns the value stored under key, or stores and returns the result of valueFactory.
        /// </summary>
        T GetOrCreateValue<T>(string key, Func<T> valueFactory);
    }
}

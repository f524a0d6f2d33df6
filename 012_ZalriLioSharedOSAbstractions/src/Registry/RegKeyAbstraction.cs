using System;
using System.Diagnostics.CodeAnalysis;
using Microsoft.Win32;

namespace ZalriLio.Shared.OSAbstractions.Registry
{
    /// <summary>
    /// Provides an abstraction of the the <see cref="Microsoft.Win32.RegistryKey"/> class
    /// </summary>
    public interface IRegistryKey : IDisposable
    {
        /// <inheritdoc cref="Microsoft.Win32.RegistryKey.OpenSubKey(string, bool)"/>
        IRegistryKey OpenSubKey(string name, bool writable);

        /// <inheritdoc cref="Microsoft.Win32.RegistryKey.CreateSubKey(string)"/>
        IRegistryKey CreateSubKey(string name);

        /// <inheritdoc cref="Microsoft.Win32.RegistryKey.GetValue(string, object)"/>
        object GetValue(string name, object defaultValue);

        /// <inheritdoc cref="Microsoft.Win32.RegistryKey.SetValue(string, object)"/>
        void SetValue(string name, object value);

        /// <inheritdoc cref="Microsoft.Win32.RegistryKey.DeleteValue(string, bool)"/>
        void DeleteValue(string name, bool throwOnMissingValue);
    }

    /// <summary>
    /// Provides an abstraction of the <see cref="Microsoft.Win32.RegistryKey"/> factory methods
    /// to additionally provide instances of <see cref="IRegistryKey"/>
    /// </summary>
    public interface IRegistryKeyFactory
    {
        /// <inheritdoc cref="Microsoft.Win32.RegistryKey.OpenBaseKey(RegistryHive, RegistryView)"/>
        IRegistryKey OpenBaseKey(RegistryHive hKey, RegistryView view);
    }

    /// <summary>
    /// Provides a wrapping of an instance of <see cref="Microsoft.Win32.RegistryKey"/>
    /// to make it available through an <see cref="IRegistryKey"/> interface
    /// </summary>
    [ExcludeFromCodeCoverage]
    public sealed class RegistryKey : IRegistryKey
    {
        /// <summary>
        /// Every key handed out by this wrapper owns one underlying key, released through Dispose.
        /// </summary>
        readonly Microsoft.Win32.RegistryKey _proxy;

        public RegistryKey(Microsoft.Win32.RegistryKey proxy)
        {
            if (proxy == null) { throw new ArgumentNullException(nameof(proxy));}
            _proxy = proxy;
        }

        public IRegistryKey OpenSubKey(string name, bool writable)
        {
            var result = _proxy.OpenSubKey(name, writable);
            // A missing subkey comes back as null rather than a wrapper, so callers must check for
            // null before use.
            return result == null ? null : new RegistryKey(result);
        }

        public IRegistryKey CreateSubKey(string name)
        {
            var result = _proxy.CreateSubKey(name);
            // Null is passed through unchanged here too, since the wrapper's constructor rejects a
            // null key.
            return result == null ? null : new RegistryKey(result);
        }

        public object GetValue(string name, object defaultValue)
        {
            return _proxy.GetValue(name, defaultValue);
        }

        public void SetValue(string name, object value)
        {
            _proxy.SetValue(name, value);
        }

        public void DeleteValue(string name, bool throwOnMissingValue)
        {
            _proxy.DeleteValue(name, throwOnMissingValue);
        }

        /// <summary>
        /// Keys from OpenSubKey, CreateSubKey and OpenBaseKey each need their own Dispose;
        /// disposing a parent does not close its children.
        /// </summary>
        public void Dispose()
        {
            _proxy.Dispose();
        }
    }

    /// <summary>
    /// Provides a wrapping of the factory methods on <see cref="Microsoft.Win32.RegistryKey"/>
    /// to make it available through a factory instance that produces wrapped keys as a <see cref="IRegistryKey"/>
    /// </summary>
    [ExcludeFromCodeCoverage]
    public sealed class RegistryKeyFactory : IRegistryKeyFactory
    {
        public IRegistryKey OpenBaseKey(RegistryHive hKey, RegistryView view)
        {
            // The view decides whether a 64-bit machine shows the 32-bit or 64-bit branch of the
            // hive to this process.
            return new RegistryKey(Microsoft.Win32.RegistryKey.OpenBaseKey(hKey, view));
        }
    }
}

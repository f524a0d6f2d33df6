/*
 * Wraps the current Windows identity behind interfaces: the factory asks the system for the
 * current identity and wraps it, and the wrapper exposes only its Name.
 */
using System;
using System.Diagnostics.CodeAnalysis;
using SystemWindowsIdentity = System.Security.Principal.WindowsIdentity;

namespace ZalriLio.Shared.OSAbstractions.WindowsIdentity
{
    public interface IWindowsIdentityFactory
    {
        IWindowsIdentity GetCurrent();
    }

    public interface IWindowsIdentity
    {
        string Name { get; }
    }

    [ExcludeFromCodeCoverage]
    public sealed class WindowsIdentityFactory : IWindowsIdentityFactory
    {
        public IWindowsIdentity GetCurrent()
        {
            return new WindowsIdentity(SystemWindowsIdentity.GetCurrent());
        }
    }

    [ExcludeFromCodeCoverage]
    public sealed class WindowsIdentity : IWindowsIdentity
    {
        readonly SystemWindowsIdentity _proxy;

        public WindowsIdentity(SystemWindowsIdentity proxy)
        {
            // A null identity is rejected at construction, so Name never has to check for a
            // missing inner identity.
            if (proxy == null) { throw new ArgumentNullException(nameof(proxy)); }
            _proxy = proxy;
        }

        public string Name => _proxy.Name;
    }
}

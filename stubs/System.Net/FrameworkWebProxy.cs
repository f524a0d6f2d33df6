// Stands in for .NET Framework's default web proxy answers (missing on .NET 10). There
// WebRequest.DefaultWebProxy.GetProxy gives the destination itself when it is reached without a
// proxy; on .NET 10 it gives null, which NuGet.Core (a .NET Framework library) takes for a proxy
// address and fails on. This wraps the system's proxy and answers as .NET Framework does.
namespace System.Net
{
    internal sealed class FrameworkWebProxy : IWebProxy
    {
        private readonly IWebProxy m_SystemProxy;

        private FrameworkWebProxy(IWebProxy systemProxy)
        {
            m_SystemProxy = systemProxy;
        }

        /// <summary>Wraps WebRequest.DefaultWebProxy once; a null default (no proxy at all) stays.</summary>
        public static void Install()
        {
            var current = WebRequest.DefaultWebProxy;
            if (current != null && !(current is FrameworkWebProxy))
                WebRequest.DefaultWebProxy = new FrameworkWebProxy(current);
        }

        public ICredentials Credentials
        {
            get => m_SystemProxy.Credentials;
            set => m_SystemProxy.Credentials = value;
        }

        public Uri GetProxy(Uri destination) => m_SystemProxy.GetProxy(destination) ?? destination;

        public bool IsBypassed(Uri host) => m_SystemProxy.IsBypassed(host) || m_SystemProxy.GetProxy(host) == null;
    }
}

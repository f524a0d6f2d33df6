/*
 * Adapts PowerShell's SessionState to the ISessionState interface, exposing only path resolution
 * restricted to the file system provider. The session state is read lazily, on the first path
 * call, so a facade can be built from EngineIntrinsics before its SessionState is needed.
 */
using System;
using Microsoft.PowerShell.Commands;
using ZalriLio.DLMAutomation.PowerShell.Errors;
using ZalriLio.DLMAutomation.Shared.Errors;

namespace ZalriLio.DLMAutomation.PowerShell.PowershellAbstractions
{
    internal class SessionStateFacade : ISessionState
    {
        private readonly Lazy<System.Management.Automation.SessionState> _sessionState;

        public SessionStateFacade(Lazy<System.Management.Automation.SessionState> sessionState)
        {
            _sessionState = sessionState;
        }

        public SessionStateFacade(System.Management.Automation.EngineIntrinsics engineIntrinsics)
        {
            _sessionState = new Lazy<System.Management.Automation.SessionState>(() => engineIntrinsics.SessionState);
        }

        public string GetUnresolvedProviderPathFromPSPath(string path)
        {
            System.Management.Automation.PSDriveInfo driveInfo;
            System.Management.Automation.ProviderInfo providerInfo;
            var resolvedPath = _sessionState.Value.Path.GetUnresolvedProviderPathFromPSPath(path, out providerInfo, out driveInfo);
            // Paths from other providers, such as registry or variable drives, are rejected as a
            // TerminatingException with PathNotAFileSystemPath rather than as a validation error.
            if (providerInfo.ImplementingType != typeof(FileSystemProvider))
            {
                throw TerminatingException.New(PowershellErrors.PathNotAFileSystemPath, innerException: null, targetObject: path);
            }
            return resolvedPath;
        }
    }
}

/*
 * Reduces an MSBuild BuildResult to a success flag and any exception the build manager recorded.
 */
using System;
using Microsoft.Build.Execution;

namespace ZalriLio.DLMAutomation.MsBuild
{
    public class MsBuildResult
    {
        public bool Success { get; }

        public Exception Exception { get; }

        internal MsBuildResult(BuildResult result)
        {
            Success = result.OverallResult == BuildResultCode.Success;
            Exception = result.Exception;
        }
    }
}

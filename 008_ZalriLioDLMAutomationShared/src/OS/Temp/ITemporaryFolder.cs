/*
 * Disposable handle exposing the full path of a temporary folder.
 */
using System;

namespace ZalriLio.DLMAutomation.Shared.OS.Temp
{
    public interface ITemporaryFolder : IDisposable
    {
        string FullPath { get; }
    }
}

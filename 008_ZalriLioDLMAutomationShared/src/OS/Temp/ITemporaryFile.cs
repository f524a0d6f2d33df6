/*
 * Disposable handle on a temporary file, exposing its path, whether it exists, and byte, text and
 * stream access.
 */
using System;
using System.IO;

namespace ZalriLio.DLMAutomation.Shared.OS.Temp
{
    public interface ITemporaryFile : IDisposable
    {
        string FullPath { get; }
        bool FileExists { get; }
        Stream Open(FileMode fileMode, FileAccess fileAccess, FileShare share);
        byte[] ReadAllBytes();
        string ReadText(System.Text.Encoding encoding);
        void WriteAllBytes(byte[] bytes);
    }
}

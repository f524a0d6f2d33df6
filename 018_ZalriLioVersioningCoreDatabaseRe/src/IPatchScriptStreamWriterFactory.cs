/*
 * Declares a factory creating the StreamWriter for a patch script's full path.
 */
using System.IO;

namespace ZalriLio.Versioning.Core.DatabaseRefresh
{
    public interface IPatchScriptStreamWriterFactory
    {
        StreamWriter CreatePatchScriptStreamWriter(string fullPath);
    }
}

/*
 * Contract computing a script checksum string from text together with an Encoding.
 */
using System.Text;

namespace ZalriLio.Versioning.Engine.Core.Filesystem.Utilities
{
    public interface IChecksumCalculator
    {
        string GetScriptChecksum(string text, Encoding encoding);
    }
}

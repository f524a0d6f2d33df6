using System;
using System.Security.Cryptography;
using System.Text;

namespace ZalriLio.Versioning.Engine.Core.Filesystem.Utilities
{
    /// <summary>
    /// The checksum is the SHA-256 hash of the text's bytes in the given encoding, as upper-case hex.
    /// </summary>
    internal sealed class ChecksumCalculator : IChecksumCalculator
    {
        public string GetScriptChecksum(string text, Encoding encoding)
        {
            return Convert.ToHexString(SHA256.HashData(encoding.GetBytes(text)));
        }
    }
}

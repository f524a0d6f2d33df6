using System;
using System.Security.Cryptography;
using System.Text;

namespace ZalriLio.Versioning.Engine.Core.Filesystem.Migrations
{
    /// <summary>
    /// Name-based (version 5, SHA-1) Guids as RFC 4122 describes them.
    /// </summary>
    internal sealed class DeterministicGuidGenerator : IDeterministicGuidGenerator
    {
        /// <summary>
        /// The RFC 4122 namespace for names that are URLs.
        /// </summary>
        public static readonly Guid UrlNamespace = new Guid("6ba7b811-9dad-11d1-80b4-00c04fd430c8");

        public Guid Create(Guid namespaceId, string name)
        {
            var namespaceBytes = namespaceId.ToByteArray();
            SwapByteOrder(namespaceBytes);
            var nameBytes = Encoding.UTF8.GetBytes(name);

            var data = new byte[namespaceBytes.Length + nameBytes.Length];
            Buffer.BlockCopy(namespaceBytes, 0, data, 0, namespaceBytes.Length);
            Buffer.BlockCopy(nameBytes, 0, data, namespaceBytes.Length, nameBytes.Length);

            var guidBytes = new byte[16];
            Array.Copy(SHA1.HashData(data), guidBytes, 16);
            guidBytes[6] = (byte)((guidBytes[6] & 0x0F) | 0x50);
            guidBytes[8] = (byte)((guidBytes[8] & 0x3F) | 0x80);
            SwapByteOrder(guidBytes);
            return new Guid(guidBytes);
        }

        /// <summary>
        /// Converts between the Guid's little-endian field layout and the RFC's network order.
        /// </summary>
        private static void SwapByteOrder(byte[] guid)
        {
            Array.Reverse(guid, 0, 4);
            Array.Reverse(guid, 4, 2);
            Array.Reverse(guid, 6, 2);
        }
    }
}

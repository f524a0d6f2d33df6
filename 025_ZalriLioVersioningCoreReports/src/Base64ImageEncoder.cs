/*
 * Encodes a stream's bytes, from its current position to its end, as a Base64 string by first
 * copying them into memory in 16 KB chunks.
 */
using System;
using System.IO;

namespace ZalriLio.Versioning.Core.Reports
{
    internal static class Base64ImageEncoder
    {
        public static string Encode(Stream imageStream)
        {
            return Convert.ToBase64String(ReadFully(imageStream));
        }

        private static byte[] ReadFully(Stream input)
        {
            byte[] buffer = new byte[16384];
            using (var ms = new MemoryStream())
            {
                int read;
                // A short read just loops again; only a zero-byte read ends the copy.
                while ((read = input.Read(buffer, 0, buffer.Length)) > 0)
                {
                    ms.Write(buffer, 0, read);
                }
                return ms.ToArray();
            }
        }
    }
}

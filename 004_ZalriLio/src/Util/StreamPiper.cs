using System;
using System.IO;
using System.ComponentModel;

namespace ZalriLio.Util
{
    /// <summary>
    /// A helper class which allows data from any stream to be copied to any other stream
    /// </summary>
    [EditorBrowsable(EditorBrowsableState.Never)]
    public class StreamPiper
    {
        private const int BUFFER_128K = 128 * 1024;

        /// <summary>
        /// Private so that the class is used only through its static methods.
        /// </summary>
        private StreamPiper()
        {
        }

        /// <summary>
        /// Pipe all data from <paramref name="source"/> to <paramref name="sink"/>.
        /// </summary>
        /// <param name="source">The source stream</param>
        /// <param name="sink">The destination stream</param>
        public static void PipeStream(Stream source, Stream sink)
        {
            PipeStream(source, sink, BUFFER_128K);
        }

        /// <summary>
        /// Pipe all data from <paramref name="source"/> to <paramref name="sink"/>, using a specified buffer size.
        /// </summary>
        /// <param name="source">The source stream</param>
        /// <param name="sink">The destination stream</param>
        /// <param name="bufferSize">The size of the buffer to use, in bytes.</param>
        public static void PipeStream(Stream source, Stream sink, int bufferSize)
        {
            // A zero-size buffer would make every Read return 0 and end the copy at once.
            if (bufferSize < 1)
                throw new ArgumentOutOfRangeException("bufferSize");
            var buf = new byte[bufferSize];
            int read;
            // Copies until Read returns 0, the end of the source. A source that blocks keeps this
            // waiting.
            while ((read = source.Read(buf, 0, bufferSize)) > 0)
            {
                sink.Write(buf, 0, read);
            }
        }

        /// <summary>
        /// Pipe all data from <paramref name="source"/> to <paramref name="sink"/>
        /// </summary>
        /// <param name="source">The source stream</param>
        /// <param name="sink">The destination stream</param>
        /// <param name="length">The number of bytes to transfer</param>
        public static void PipeStream(Stream source, Stream sink, long length)
        {
            PipeStream(source, sink, BUFFER_128K, length);
        }

        /// <summary>
        /// Pipe all data from <paramref name="source"/> to <paramref name="sink"/>, using a specified buffer size.
        /// </summary>
        /// <param name="source">The source stream</param>
        /// <param name="sink">The destination stream</param>
        /// <param name="bufferSize">The size of the buffer to use, in bytes.</param>
        /// <param name="length">The number of bytes to transfer</param>
        public static void PipeStream(Stream source, Stream sink, int bufferSize, long length)
        {
            if (bufferSize < 1)
                throw new ArgumentOutOfRangeException("bufferSize");
            // A length of 0 copies nothing.
            if (length < 0)
                throw new ArgumentOutOfRangeException("length");
            var buf = new byte[bufferSize];
            int read;
            // It's legit to read zero bytes, with a return value of 0, so check for
            // zero-before reading, rather than relying on it being non-zero to detect
            // that we should stop reading.
            while ((length > 0) && (read = source.Read(buf, 0, (int)Math.Min(bufferSize, length))) > 0)
            {
                sink.Write(buf, 0, read);
                length -= read;
            }
        }
    }
}

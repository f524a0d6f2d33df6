using System;
using System.IO;
using Ionic.Zlib;

namespace ZalriLio.Util
{
    /// <summary>
    /// This Stream intercepts Write-calls and compresses the data coming through.
    /// The compressed data is stored in a MemoryStream, which is continuously compressed and
    /// flushed to the underlying OutputStream. Also the length of the uncompressed input
    /// is maintained. The Stream can be used for writing only.
    /// </summary>
    public class CustomZlibCompressor : Stream
    {
        private readonly MemoryStream m_Compressed;
        private readonly ZlibStream m_Compressor;
        private readonly Stream m_OutputStream;
        private bool m_Disposed;
        /// <summary>
        /// Kept as an int because Dispose writes it as the 4-byte uncompressed-length field of the
        /// frame.
        /// </summary>
        private int m_Length;

        /// <summary>
        /// Create a CustomZlibCompressor with an underlying output stream
        /// </summary>
        /// <param name="outputStream"></param>
        public CustomZlibCompressor(Stream outputStream)
        {
            m_OutputStream = outputStream;
            m_Compressed = new MemoryStream();
            // leaveOpen is true so that disposing the ZlibStream finishes the zlib data while
            // m_Compressed stays readable for ToArray in Dispose.
            m_Compressor = new ZlibStream(m_Compressed, CompressionMode.Compress, true);
        }

        /// <summary>
        /// Returns false, as this is a compressing stream.
        /// </summary>
        public override bool CanRead
        {
            get { return false; }
        }

        /// <summary>
        /// Returns false, as no seeking is supported.
        /// </summary>
        public override bool CanSeek
        {
            get { return false; }
        }

        /// <summary>
        /// Returns true.
        /// </summary>
        public override bool CanWrite
        {
            get { return true; }
        }

        /// <summary>
        /// Length of the <strong>uncompressed</strong> input.
        /// </summary>
        public override long Length
        {
            get { return m_Length; }
        }

        /// <summary>
        /// Position of the stream, same as Length.
        /// </summary>
        public override long Position
        {
            get { return m_Length; }
            set { throw new NotSupportedException("Stream does not support seeking."); }
        }

        /// <summary>
        /// Flushes buffered data.
        /// </summary>
        public override void Flush()
        {
            // This only pushes compressed bytes into the MemoryStream. Nothing reaches the output
            // stream until Dispose.
            m_Compressor.Flush();
        }

        /// <summary>
        /// Not supported by this stream type.
        /// </summary>
        /// <param name="offset">No effect.</param>
        /// <param name="origin">No effect.</param>
        /// <returns>No return value.</returns>
        public override long Seek(long offset, SeekOrigin origin)
        {
            throw new NotSupportedException("Stream does not support seeking.");
        }

        /// <summary>
        /// Not supported by this stream type.
        /// </summary>
        /// <param name="value">No effect.</param>
        public override void SetLength(long value)
        {
            throw new NotSupportedException("Stream does not support seeking.");
        }

        /// <summary>
        /// Not supported by this stream type.
        /// </summary>
        /// <param name="buffer">No effect.</param>
        /// <param name="offset">No effect.</param>
        /// <param name="count">No effect.</param>
        /// <returns>Not supported.</returns>
        public override int Read(byte[] buffer, int offset, int count)
        {
            throw new NotSupportedException("Stream does not support reading.");
        }

        /// <summary>
        /// Writes a buffer to the output stream using compression.
        /// </summary>
        /// <param name="buffer">Data to store in compressed permutation.</param>
        /// <param name="offset">Start at offset in buffer.</param>
        /// <param name="count">How many bytes to read from buffer.</param>
        public override void Write(byte[] buffer, int offset, int count)
        {
            m_Compressor.Write(buffer, offset, count);
            // Counted after the write returns, so a write that throws is not added to the length.
            m_Length += count;
        }

        /// <summary>
        /// First Closes any open sub-streams, making sure all data filled into buffers are emptied.
        /// Then stores the compressed data to the underlying OutputStream as follows: 
        /// Integer: Length of uncompressed data,
        /// Integer: Length of compressed data,
        /// Buffer: The compressed bytes ( size indecated by the 2. Integer ).
        /// </summary>
        /// <param name="disposing">True if managed resources should being disposed. False from a finalizer.</param>
        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                // A second Dispose does nothing, so the frame is written to the output stream
                // exactly once.
                if (m_Disposed)
                {
                    return;
                }
                m_Disposed = true;
                // The compressor must be disposed before ToArray, so that its final block is in
                // m_Compressed.
                m_Compressor.Dispose();
                byte[] buf = m_Compressed.ToArray();
                // The BinaryWriter is not disposed, so the output stream stays open for the
                // caller. Example: 1000 bytes in and 300 bytes compressed give a 308-byte frame:
                // the Int32 1000, the Int32 300, then the 300 bytes.
                var bw = new BinaryWriter(m_OutputStream);
                bw.Write(m_Length);
                bw.Write(buf.Length);
                bw.Write(buf);
                bw.Flush();
            }
            base.Dispose(disposing);
        }
    }
}

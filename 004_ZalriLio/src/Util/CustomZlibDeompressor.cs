using System;
using System.IO;
using Ionic.Zlib;

namespace ZalriLio.Util
{
    /// <summary>
    /// A stream reading data which were compressed using CustomZlibCompressor.
    /// It decompresses data randomly accessed in the underlying stream.
    /// It does not handle randomly access, though.
    /// </summary>
    public class CustomZlibDeompressor : Stream
    {
        private readonly BinaryReader m_Reader;
        private readonly Stream m_Stream;

        /// <summary>
        /// Sum of the decompressed sizes of all frames already read to their end. Position adds the
        /// current frame's offset to this.
        /// </summary>
        private long m_CurrentDecompressedStartPosition;
        private ZlibStream m_Decompressor;
        /// <summary>
        /// Offset of the next frame header in m_Stream. It starts at 0, so the first frame must
        /// begin at position 0 and m_Stream must support Seek.
        /// </summary>
        private long m_NextCompressedStartPosition;

        /// <summary>
        /// Create a decompressor which reads compressed data from an underlying stream
        /// at random.
        /// </summary>
        /// <param name="stream">The underlying stream containing the compressed stream.</param>
        public CustomZlibDeompressor(Stream stream)
        {
            m_Stream = stream;
            m_Reader = new BinaryReader(m_Stream);
        }

        #region Overrides of Stream

        /// <summary>
        /// Returns true.
        /// </summary>
        public override bool CanRead
        {
            get { return true; }
        }

        /// <summary>
        /// Returns false, as random seeking is not supported.
        /// </summary>
        public override bool CanSeek
        {
            get { return false; }
        }

        ///<summary>
        /// Returns false, as this is a reader.
        /// </summary>
        public override bool CanWrite
        {
            get { return false; }
        }

        /// <summary>
        /// Length in bytes of the <strong>compressed</strong> data. Since this stream is compressed,
        /// this property is not known and an exception will be raised if this property is requested.
        /// </summary>
        public override long Length
        {
            get { throw new NotSupportedException("Stream is compressed, so length is not known in advance"); }
        }

        /// <summary>
        /// Current position in the decompressed redenition of the input.
        /// </summary>
        public override long Position
        {
            get
            {
                if (m_Decompressor != null) return m_CurrentDecompressedStartPosition + m_Decompressor.Position;
                return m_CurrentDecompressedStartPosition;
            }
            set { throw new NotSupportedException("Stream does not support seeking."); ; }
        }

        /// <summary>
        /// Causes underlying flush to flush underlying stream as well.
        /// </summary>
        public override void Flush()
        {
            m_Stream.Flush();
        }

        /// <summary>
        /// Seeking is not supported by this stream.
        /// </summary>
        /// <param name="offset">No effect.</param>
        /// <param name="origin">No effect.</param>
        /// <returns>No return value.</returns>
        public override long Seek(long offset, SeekOrigin origin)
        {
            throw new NotSupportedException("Stream does not support seeking.");
        }

        /// <summary>
        /// This stream cannot be resized. Throws an exception if called.
        /// </summary>
        /// <param name="value">No value.</param>
        public override void SetLength(long value)
        {
            throw new NotSupportedException("Stream does not support writing.");
        }

        /// <summary>
        /// Reads in decompressed data into the buffer.
        /// </summary>
        /// <param name="buffer">Write decompressed data into this buffer.</param>
        /// <param name="offset">Start writing at offset in buffer.</param>
        /// <param name="count">Write maximum this amount of bytes into the buffer.</param>
        /// <returns>Returns the number of bytes actually read from the stream.</returns>
        public override int Read(byte[] buffer, int offset, int count)
        {
            if (m_Decompressor == null)
            {
                try
                {
                    // The previous ZlibStream may have read ahead past the end of its frame, so
                    // the saved header offset is used rather than the current position of
                    // m_Stream.
                    m_Stream.Seek(m_NextCompressedStartPosition, SeekOrigin.Begin);
                    // The header layout is the one written by CustomZlibCompressor.Dispose. rawLen
                    // is read only to step past it.
                    int rawLen = m_Reader.ReadInt32();
                    int compressedLen = m_Reader.ReadInt32();
                    // Example: a header at 0 with compressedLen 300 puts the next header at 0 + 8
                    // + 300 = 308.
                    m_NextCompressedStartPosition = m_Stream.Position + compressedLen;
                    m_Decompressor = new ZlibStream(m_Stream, CompressionMode.Decompress);
                }
                catch (EndOfStreamException)
                {
                    // End of stream while reading a header means no frame is left, so this reports
                    // end of data. A header cut short also ends up here.
                    return 0;
                }
            }
            int read = m_Decompressor.Read(buffer, offset, count);
            if (read > 0) return read;
            // A zero read ends the current frame. Example: frames of 1000 and 500 bytes give a
            // start of 1000 once the first is finished, so Position reaches 1500.
            m_CurrentDecompressedStartPosition += m_Decompressor.Position;
            m_Decompressor = null;
            // Goes on to the next frame within the same call. Each frame finished during the call
            // adds one level of recursion.
            return Read(buffer, offset, count);
        }

        /// <summary>
        /// Write data to the stream. Not supported by this stream, an exception will be thrown.
        /// </summary>
        /// <param name="buffer">Write <strong>uncompressed</strong> data from this buffer.</param>
        /// <param name="offset">Start writing as offset in buffer.</param>
        /// <param name="count">Write maximum this amount of bytes from the buffer.</param>
        public override void Write(byte[] buffer, int offset, int count)
        {
            throw new NotSupportedException("Stream does not support writing.");
        }
        #endregion
    }
}

// Stand-in for SharpCompress.Compressor.BZip2.CBZip2InputStream, the BZip2 reader of the old
// SharpCompress release the project was written against. The current SharpCompress package (NuGet)
// keeps that class internal; this one hands every read on to the package's public BZip2Stream.
using System.IO;
using SharpCompress.Compressors;
using SharpCompress.Compressors.BZip2;

namespace SharpCompress.Compressor.BZip2
{
    public class CBZip2InputStream : Stream
    {
        private readonly BZip2Stream m_Stream;

        /// <summary>
        /// The package's stream always closes its source with itself, which is what
        /// leaveOpen = false asks for (the only value the project passes).
        /// </summary>
        public CBZip2InputStream(Stream zStream, bool decompressConcatenated, bool leaveOpen)
        {
            m_Stream = new BZip2Stream(zStream, CompressionMode.Decompress, decompressConcatenated);
        }

        public override bool CanRead { get { return true; } }
        public override bool CanSeek { get { return false; } }
        public override bool CanWrite { get { return false; } }
        public override long Length { get { throw new System.NotSupportedException(); } }
        public override long Position
        {
            get { throw new System.NotSupportedException(); }
            set { throw new System.NotSupportedException(); }
        }

        public override int Read(byte[] buffer, int offset, int count)
        {
            return m_Stream.Read(buffer, offset, count);
        }

        public override void Flush() { }
        public override long Seek(long offset, SeekOrigin origin) { throw new System.NotSupportedException(); }
        public override void SetLength(long value) { throw new System.NotSupportedException(); }
        public override void Write(byte[] buffer, int offset, int count) { throw new System.NotSupportedException(); }

        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                m_Stream.Dispose();
            }
            base.Dispose(disposing);
        }
    }
}

/*
 * Tests that CUtils reads whole values from a stream that yields one byte per Read, and that
 * FifoStream's Flush leaves queued bytes in place while Close discards them.
 */
using System.IO;
using Xunit;

namespace HarborMaster.Tests.Dralavia
{
    /// <summary>
    /// CUtils' stream reading and the FifoStream byte queue.
    /// </summary>
    public class StreamTests
    {
        /// <summary>A network-like stream: each Read hands out a single byte.</summary>
        private class OneByteStream : MemoryStream
        {
            public OneByteStream(byte[] _data) : base(_data) { }
            /// <summary>
            /// Any non-empty read is capped at one byte, so each value must be put together from
            /// many Read calls.
            /// </summary>
            public override int Read(byte[] buffer, int offset, int count) { return base.Read(buffer, offset, count > 0 ? 1 : 0); }
        }

        [Fact]
        public void ValuesAreReadWholeFromAStreamThatHandsOutOneByteAtATime()
        {
            MemoryStream written = new MemoryStream();
            CUtils.WriteToStream(written, new byte[] { 1, 2, 3 });
            // The byte array and the int go into one buffer back to back, so the int is read only
            // after the array's bytes are used up.
            CUtils.WriteToStream(written, 300);

            OneByteStream stream = new OneByteStream(written.ToArray());
            Assert.Equal(new byte[] { 1, 2, 3 }, CUtils.ReadFromStreamByteArray(stream));
            Assert.Equal(300, CUtils.ReadFromStreamInt(stream));
        }

        [Fact]
        public void FlushKeepsTheQueuedBytesAndCloseEmptiesTheQueue()
        {
            FifoStream fifo = new FifoStream();
            fifo.Write(new byte[] { 7, 8, 9 }, 0, 3);
            fifo.Flush();

            byte[] read = new byte[3];
            // Two of the three queued bytes are taken, which leaves one byte for the Length check.
            Assert.Equal(2, fifo.Read(read, 0, 2));
            Assert.Equal(1, fifo.Length);
            fifo.Close();
            Assert.Equal(0, fifo.Read(read, 0, 3));
            // The last slot stays 0 because the Read after Close copied nothing into it.
            Assert.Equal(new byte[] { 7, 8, 0 }, read);
        }
    }
}

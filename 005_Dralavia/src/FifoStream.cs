using System;
using System.IO;
using System.Collections;

/// <summary>
/// Byte queue built from fixed 64K chunks; writes append at the tail of the last chunk, reads
/// consume from the head of the first. Not seekable.
/// </summary>
public class FifoStream : Stream
{
    public FifoStream()
    {
    }

    private byte[] allocate()
    {
        byte[] newbuf = null;

        // Chunks released by free() are reused before any new array is allocated.
        newbuf = (mPool.Count > 0) ? (byte[])mPool.Pop() : new byte[C_FIFOSTREAM_SIZE];

        return newbuf;
    }

    private void free(byte[] buf)
    {
        // The pool holds at most 48 chunks (3 MB / 64K); chunks beyond that are left to the
        // garbage collector.
        if (mPool.Count < C_FIFOSTREAM_MAXPOOL)
            mPool.Push(buf);
    }

    // Prepare buffer for writing.
    // This pre-allocates a buffer at the end of the queue;
    // there's no need to allocate one during write().
    //
    // The memory stream uses 64K allocations.
    // (Actually updated to pop a buffer off the mPool stack if there are any)
    //
    private byte[] requestbuf()
    {

        // The last chunk is reused while it has room; once mTail reaches 65536 a fresh chunk is
        // appended and mTail restarts at 0.
        if (mData.Count > 0 && mTail < C_FIFOSTREAM_SIZE)
        {
            return (byte[])mData[mData.Count - 1];
        }

        byte[] buf = allocate();
        mData.Add(buf);
        mTail = 0;
        return buf;
    }

    // --- Stream overrides ---
    //
    public override bool CanSeek
    {
        get { return false; }
    }

    public override bool CanRead
    {
        get { return true; }
    }

    public override bool CanWrite
    {
        get { return true; }
    }

    public override long Length
    {
        get { lock (this)
            {
                long retVal = mBytes;
                return (retVal);
            }
        }
    }

    public override long Position
    {
        get { throw new InvalidOperationException(); }
        set { throw new InvalidOperationException(); }
    }

    public override void Close()
    {
        // Closing only empties the queue and returns its chunks to the pool, so the stream stays
        // usable afterwards.
        Clear();
    }

    // Written bytes are queued at once, so there is nothing to flush; the queue stays readable.
    public override void Flush()
    {
    }

    private void Clear()
    {
        lock (this)
        {
            foreach (byte[] buf in mData)
                free(buf);
            mData.Clear();

            mHead = 0;
            mTail = 0;
            mBytes = 0;
        }
    }

    public override void SetLength(long len)
    {
        throw new InvalidOperationException();
    }

    public override long Seek(long pos, SeekOrigin o)
    {
        throw new InvalidOperationException();
    }

    public override int Read(byte[] buf, int ofs, int count)
    {
        lock (this)
        {
            // Read is Peek followed by Advance under one lock, so another thread cannot consume
            // the same bytes in between.
            int readbytes = Peek(buf, ofs, count);
            Advance(readbytes);
            return readbytes;
        }
    }

    public override void Write(byte[] buf, int ofs, int count)
    {
        lock (this)
        {
            int remaining = count;
            while (remaining > 0)
            {
                // far enough away from the buffer end to warrant a read?
                int writable = Math.Min(C_FIFOSTREAM_SIZE - mTail, remaining);
                // move data into our current buffer
                Array.Copy(buf, ofs + count - remaining, requestbuf(), mTail, writable);
                // bump the tail
                mTail += writable;
                // decrement remaining
                remaining -= writable;
            }
            // mBytes grows by the full count, so Length counts queued bytes rather than any
            // position.
            mBytes += count;
        }
    }
    #region accessors
    
    //! Advance position (read) ignoring data
    public int Advance(int count)
    {
        lock (this)
        {
            int remaining = count;
            while (remaining > 0 && mBytes > 0)
            {
                // The head chunk is dropped only when the next byte is needed, so a fully read
                // chunk stays queued until then.
                if (mHead == C_FIFOSTREAM_SIZE)
                {
                    mHead = 0;
                    free((byte[])mData[0]);
                    mData.RemoveAt(0);
                }
                // Only in the last chunk is the head bounded by mTail; earlier chunks are full to
                // 65536.
                int read = (mData.Count == 1) ? Math.Min(mTail - mHead, remaining) : Math.Min(C_FIFOSTREAM_SIZE - mHead, remaining);
                mHead += read;
                remaining -= read;
                mBytes -= read;
            }
            // Returns the number of bytes skipped, which is less than count when the queue runs
            // dry.
            return count - remaining;
        }
    }

    //! Peek at queued data without advancing position
    public int Peek(byte[] buf, int ofs, int count)
    {
        lock (this)
        {
            int remaining = count;
            // Walks local copies of head and chunk index, so the queue itself is left unchanged.
            int wpos = mHead;
            int rpos = mBytes;
            int rcurbf = 0;
            while (remaining > 0 && rpos > 0)
            {
                // far enough out for read of buffered data?
                if (wpos == C_FIFOSTREAM_SIZE)
                {
                    wpos = 0;
                    rcurbf++;
                }
                // Example: with two chunks, head 65000 and tail 100, up to 536 bytes come from
                // chunk 0 and then up to 100 from chunk 1.
                int read = Math.Min(((rcurbf < mData.Count - 1) ? C_FIFOSTREAM_SIZE : mTail) - wpos, remaining);
                Array.Copy((byte[])mData[rcurbf], wpos, buf, ofs + count - remaining, read);
                remaining -= read;
                wpos += read;
                rpos -= read;
            }
            return count - remaining;
        }
    }

	#endregion

    int mHead;  // The point at which to read data.
    int mTail;  // The point at which to write data.
    int mBytes; // Number of bytes queued currently.
    const int C_FIFOSTREAM_SIZE = 65536;

    Stack mPool = new Stack();
    const int C_FIFOSTREAM_MAXPOOL = 3 * 1024 * 1024 / C_FIFOSTREAM_SIZE; // 3M for unused buffers
    //
    ArrayList mData = new ArrayList();
};

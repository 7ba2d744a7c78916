/*
 * Keeps a byte array with a read/write cursor, using the Position and Length inherited from
 * Dralavia.IO.Stream. The constructors choose one of two modes. The size-based ones own a buffer
 * that Write grows in 512-byte blocks. The array-based ones wrap the caller's array in place,
 * where mBufferOffset marks the stream's start and writes past mBufferLength throw. Length tracks
 * the furthest byte written or the wrapped data size, and Read refuses requests that run past it.
 * The typed read helpers decode through a shared scratch array.
 */
using System;
using System.IO;
namespace Dralavia
{
    namespace IO
    {
        public class MemoryStream : Stream
        {

            /// <summary>
            /// Block size for growth: Grow adds whole multiples of this, and the parameterless
            /// constructor starts with one block.
            /// </summary>
            int mGrowSize = 512;//512byte*10 = 5k
            // the reserved memory
            byte[] mBuffer;

            // resizable or not
            bool mCanResize;

            // offset to set the buffer
            int mBufferOffset;

            // the effective buffer length
            int mBufferLength;


            /// <summary>
            /// Owns a 512-byte buffer that can grow. mBufferOffset stays 0, which the resizable
            /// write path relies on.
            /// </summary>
            public MemoryStream()
            {
                Allocate(mGrowSize);
                Position = 0;
                Length = 0;
                mCanResize = true;
            }

            /// <summary>
            /// Starts with _Size bytes of capacity and grows from there in 512-byte blocks,
            /// whatever _Size is.
            /// </summary>
            public MemoryStream(int _Size)
            {
                Allocate(_Size);
                Position = 0;
                Length = 0;
                mCanResize = true;
            }

            /// <summary>
            /// Wraps _Data without copying, so writes land in the caller's array. The stream's byte
            /// 0 is _Data[_DataOfs], and nothing can be written past _DataLen bytes.
            /// </summary>
            public MemoryStream(byte[] _Data, int _DataOfs, int _DataLen)
            {
                mBuffer = _Data;
                mBufferOffset = _DataOfs;
                mBufferLength = _DataLen;

                Position = 0;
                // Length is set to _DataLen, matching the bound that reads and writes get
                // through mBufferLength.
                Length = _DataLen;
                mCanResize = false;
            }

            /// <summary>
            /// Wraps the whole of _Data without copying. All of it is readable at once, since
            /// Length starts at the array length.
            /// </summary>
            public MemoryStream(byte[] _Data)
            {
                mBuffer = _Data;
                Position = 0;
                Length = _Data.Length;
                mBufferOffset = 0;
                mBufferLength = mBuffer.Length;
                mCanResize = false;

            }

            public MemoryStream(byte[] _Data, bool something)
            {
                mBuffer = _Data;
                Position = 0;
                Length = _Data.Length;
                mBufferOffset = 0;
                mBufferLength = mBuffer.Length;
                mCanResize = false;

            }

            /// <summary>
            /// The first call creates the buffer. Later calls only enlarge it, copying the old
            /// bytes to the front of the new array, and they ignore any size not larger than the
            /// current array. mBufferLength follows the new size.
            /// </summary>
            void Allocate(int _Size)
            {
                if (mBuffer == null)
                {
                    mBuffer = new byte[_Size];
                    mBufferLength = _Size;
                }
                else
                {
                    if (_Size > mBuffer.Length)
                    {
                        byte[] temp = mBuffer;
                        mBufferLength = _Size;
                        mBuffer = new byte[_Size];
                        for (int i = 0; i < temp.Length; i++)
                        {
                            mBuffer[i] = temp[i];
                        }
                    }
                }
            }

            /// <summary>
            /// Grow adds one block more than delta fills in whole blocks. A delta of 700 gives 1 +
            /// 700/512 = 2 blocks, so capacity grows by 1024; a delta of 512 also gives 2 blocks. A
            /// delta of zero or less does nothing, and a fixed-size stream throws.
            /// </summary>
            void Grow(int delta)
            {
                if (delta > 0)
                {
                    if (mCanResize == false)
                    {
                        throw new Exception("This memorystream is not resizable!!!");
                    }
                    int needblocks = 1 + (delta / mGrowSize);
                    Allocate(mBuffer.Length + (needblocks * mGrowSize));
                }
            }

            /// <summary>
            /// Measures the room from Position to the end of capacity, not to Length. It is
            /// negative if Position was sought past the capacity.
            /// </summary>
            int AvailableSpace()
            {
                return ((mBufferLength - Position));
            }

            /// <summary>
            /// Position is not clamped, so it can land past Length, where Read returns 0.
            /// </summary>
            public override void Seek(int _Offset, SeekOrigin _Origin)
            {
                switch (_Origin)
                {
                    case SeekOrigin.Begin:
                        Position = _Offset;
                        break;
                    case SeekOrigin.Current:
                        Position += _Offset;
                        break;
                    case SeekOrigin.End:
                        // End is measured from Length, not from the buffer capacity.
                        Position = Length + _Offset;
                        break;
                }
            }

            /// <summary>
            /// Copies _Count bytes from buffer[_Offset] one at a time. Length is extended only when
            /// Position passes it, so overwriting inside existing data leaves Length unchanged.
            /// </summary>
            public override void Write(byte[] buffer, int _Offset, int _Count)
            {
                if (mCanResize)
                {
                    int spaceleft = AvailableSpace() - _Count;
                    if (spaceleft >= 0)
                    {
                        for (int i = _Offset; i < _Offset + _Count; i++)
                        {
                            mBuffer[Position] = (byte)buffer[i];
                            Position += 1;
                            if (Position > Length)
                            {
                                Length += 1;
                            }
                        }
                    }
                    else
                    {
                        // Grows by the shortfall before copying. With capacity 512, Position 500
                        // and _Count 30, spaceleft is -18, Grow(18) adds one block, and capacity
                        // becomes 1024.
                        int grow = -spaceleft;
                        Grow(grow);

                        for (int i = _Offset; i < _Offset + _Count; i++)
                        {
                            // Indexes without mBufferOffset, which is 0 for every resizable stream
                            // since only the wrapping constructors set it.
                            mBuffer[Position] = (byte)buffer[i];
                            Position += 1;
                            if (Position > Length)
                            {
                                Length += 1;
                            }
                        }
                    }
                }//not resizable				
                else
                {
                    // A fixed stream throws before touching the buffer when the whole request does
                    // not fit, so nothing is written.
                    int spaceleft = AvailableSpace() - _Count;
                    if (spaceleft >= 0)
                    {
                        for (int i = _Offset; i < _Offset + _Count; i++)
                        {
                            mBuffer[mBufferOffset + Position] = (byte)buffer[i];
                            Position += 1;
                            if (Position > Length)
                            {
                                Length += 1;
                            }
                        }
                    }
                    else
                    {
                        throw (new Exception("Memorystream: Buffer wont fit!"));
                    }
                }
            }

            /// <summary>
            /// Writes one byte. When capacity is used up, Grow(1) adds one 512-byte block; on a
            /// fixed stream, Grow throws instead.
            /// </summary>
            public void WriteByte(byte buffer)
            {
                int spaceleft = AvailableSpace() - 1;
                if (spaceleft >= 0)
                {
                    mBuffer[mBufferOffset + Position] = buffer;
                    Position += 1;
                    if (Position > Length)
                    {
                        Length += 1;
                    }
                }
                else
                {
                    Grow(1);
                    mBuffer[Position] = buffer;
                    Position += 1;
                    if (Position > Length)
                    {
                        Length += 1;
                    }
                }

            }

            public override int Read(byte[] _Buffer, int _Offset, int _Count)
            {
                int spaceleft = (Length - Position) - _Count;
                // All or nothing: a read longer than the remaining data returns 0 and leaves
                // Position unchanged.
                if (spaceleft >= 0)
                {
                    int actual = 0;
                    for (int i = _Offset; i < _Offset + _Count; i++)
                    {
                        _Buffer[i] = mBuffer[Position + mBufferOffset];
                        Position += 1;
                        if (Position > mBufferLength)
                        {
                            break;
                        }
                        actual++;
                    }
                    return actual;
                }
                return 0;
            }

            public void Close()
            {
            }

            /// <summary>
            /// Copies the Length bytes of data into a new array by seeking to the start, reading
            /// everything, and then restoring the caller's Position. For a wrapped array, the copy
            /// starts at mBufferOffset.
            /// </summary>
            public byte[] ToArray()
            {
                int pos = Position;

                Seek(0, SeekOrigin.Begin);
                byte[] data = new byte[Length];
                Read(data, 0, Length);
                Seek(pos, SeekOrigin.Begin);
                return (data);
            }

            /// <summary>
            /// Returns the backing array itself, including unused capacity and, for a wrapped
            /// array, bytes outside the stream's window. A reference taken here no longer tracks
            /// the stream once Grow reallocates.
            /// </summary>
            public byte[] GetBuffer()
            {
                return mBuffer;
            }

            /// <summary>
            /// Static scratch space shared by every MemoryStream instance; each typed read decodes
            /// from its first bytes.
            /// </summary>
            static byte[] mReadIntTempBuffer = new byte[8];

            /// <summary>
            /// If Read copies nothing because too few bytes remain, the value is decoded from
            /// whatever an earlier read left in the scratch array.
            /// </summary>
            public int ReadInt32()
            {
                int l = Read(mReadIntTempBuffer, 0, 4);
                int retVal = BitConverter.ToInt32(mReadIntTempBuffer, 0);
                return retVal;
            }

            public uint ReadUInt32()
            {
                int l = Read(mReadIntTempBuffer, 0, 4);
                uint retVal = BitConverter.ToUInt32(mReadIntTempBuffer, 0);
                return retVal;
            }

            public float ReadSingle()
            {
                int l = Read(mReadIntTempBuffer, 0, 4);
                float retVal = BitConverter.ToSingle(mReadIntTempBuffer, 0);
                return retVal;
            }

            public short ReadInt16()
            {
                int l = Read(mReadIntTempBuffer, 0, 2);
                short retVal = BitConverter.ToInt16(mReadIntTempBuffer, 0);
                return retVal;
            }

            public ushort ReadUInt16()
            {
                int l = Read(mReadIntTempBuffer, 0, 2);
                ushort retVal = BitConverter.ToUInt16(mReadIntTempBuffer, 0);
                return retVal;
            }

            /// <summary>
            /// At the end of the data, this returns the leftover first scratch byte rather than
            /// throwing.
            /// </summary>
            public override byte ReadByte()
            {
                int l = Read(mReadIntTempBuffer, 0, 1);
                byte retVal = mReadIntTempBuffer[0];
                return retVal;
            }



        }
    }
}

/*
 * Reads fixed-width values from a Dralavia.IO.MemoryStream. Each typed read pulls exactly the
 * value's width through ReadBytes and decodes it with BitConverter, which uses the machine's byte
 * order. The stream is given at construction and shared with its owner, so reads advance the same
 * Position that other users of BaseStream see. A null stream makes ReadBytes and Seek throw.
 */
using System;
using System.IO;

namespace Dralavia
{
    namespace IO
    {
        public class BinaryReader
        {
            public BinaryReader(Dralavia.IO.MemoryStream _MS)
            {
                mMs = _MS;
            }

            public int ReadInt32()
            {
                byte[] le = ReadBytes(4);
                return BitConverter.ToInt32(le, 0);

            }

            public uint ReadUInt32()
            {
                byte[] le = ReadBytes(4);
                return BitConverter.ToUInt32(le, 0);
            }

            public float ReadSingle()
            {
                byte[] le = ReadBytes(4);
                return BitConverter.ToSingle(le, 0);
            }
            public double ReadDouble()
            {
                byte[] le = ReadBytes(8);
                return BitConverter.ToDouble(le, 0);
            }

            //---
            public short ReadInt16()
            {
                byte[] le = ReadBytes(2);
                return BitConverter.ToInt16(le, 0);
            }

            public ushort ReadUInt16()
            {
                byte[] le = ReadBytes(2);
                return BitConverter.ToUInt16(le, 0);
            }
            //---
            public byte ReadByte()
            {
                byte[] le = ReadBytes(1);
                return le[0];
            }

            public void Seek(int _Offset, SeekOrigin _Origin)
            {
                if (mMs != null)
                {
                    mMs.Seek(_Offset, _Origin);
                }
                else
                {
                    throw (new Exception("BinaryReader BaseStream not set!"));
                }
            }
            /// <summary>
            /// A fresh array of _Count bytes is filled by MemoryStream.Read, which copies nothing
            /// when fewer than _Count bytes remain after Position. In that case the array comes
            /// back all zero and Position stays where it was.
            /// </summary>
            public byte[] ReadBytes(int _Count)
            {
                byte[] data = new byte[_Count];

                if (mMs != null)
                {
                    mMs.Read(data, 0, _Count);
                }
                else
                {
                    throw (new Exception("BinaryReader BaseStream not set!"));
                }

                return data;
            }
            public Dralavia.IO.MemoryStream BaseStream
            {
                get { return mMs; }
            }

            Dralavia.IO.MemoryStream mMs;

        }
    }
}

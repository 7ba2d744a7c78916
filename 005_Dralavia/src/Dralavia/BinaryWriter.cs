/*
 * Writes fixed-width values into a Dralavia.IO.MemoryStream by converting each one with
 * BitConverter in the machine's byte order and passing the bytes to WriteBytes. WriteBytes
 * forwards them to the stream at its current Position. The stream's own Write grows the buffer if
 * it is resizable, or throws if a fixed buffer would overflow. A null stream makes WriteBytes and
 * Seek throw.
 */
using System;
using System.IO;

namespace Dralavia
{
    namespace IO
    {
        public class BinaryWriter
        {
            public BinaryWriter(Dralavia.IO.MemoryStream _Stream)
            {
                mMs = _Stream;
            }
            public void Write(byte[] _Data)
            {
                WriteBytes(_Data, _Data.Length);
            }
            public void Write(int _Value)
            {
                WriteBytes(BitConverter.GetBytes(_Value), 4);
            }
            public void Write(uint _Value)
            {
                WriteBytes(BitConverter.GetBytes(_Value), 4);
            }
            public void Write(float _Value)
            {
                WriteBytes(BitConverter.GetBytes(_Value), 4);
            }
            public void Write(double _Value)
            {
                WriteBytes(BitConverter.GetBytes(_Value), 8);
            }
            public void Write(short _Value)
            {
                WriteBytes(BitConverter.GetBytes(_Value), 2);
            }
            public void Write(ushort _Value)
            {
                WriteBytes(BitConverter.GetBytes(_Value), 2);
            }
            public void Write(byte _Value)
            {
                // The byte is widened to short, which yields two bytes, and only the first of them
                // is written.
                WriteBytes(BitConverter.GetBytes((short)_Value), 1);
            }
            /// <summary>
            /// _Count may be less than _Buffer.Length; only the first _Count bytes are written.
            /// </summary>
            public void WriteBytes(byte[] _Buffer, int _Count)
            {
                if (mMs != null)
                {
                    mMs.Write(_Buffer, 0, _Count);
                }
                else
                {
                    throw (new Exception("BinaryWriter BaseStream not set!"));
                }
            }

            public void Seek(int _Offset, SeekOrigin _Origin)
            {
                if (mMs != null)
                {
                    mMs.Seek(_Offset, _Origin);
                }
                else
                {
                    throw (new Exception("BinaryWriter BaseStream not set!"));
                }
            }

            /// <summary>
            /// Writes go straight into the stream, so there is nothing held here to flush.
            /// </summary>
            public void Flush()
            {


            }
            public Dralavia.IO.MemoryStream BaseStream
            {
                get { return mMs; }
            }

            Dralavia.IO.MemoryStream mMs;
        }
    }
}

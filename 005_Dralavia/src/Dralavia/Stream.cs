/*
 * Abstract base for Dralavia streams. Subclasses supply Write, Read, Seek and ReadByte, and share
 * the Position and Length counters kept here as plain ints. Any code may set Position, with no
 * range check, while only subclasses may set Length.
 */
using System.IO;
using UnityEngine;

namespace Dralavia
{
    namespace IO
    {

        public abstract class Stream
        {
            int mLength;
            int mPosition;

            [NotRenamed]
            public abstract void Write(byte[] buffer, int offset, int count);

            [NotRenamed]
            public abstract int Read(byte[] buffer, int offset, int count);

            [NotRenamed]
            public abstract void Seek(int _Offset, SeekOrigin _Origin);

            [NotRenamed]
            public abstract byte ReadByte();

            [NotRenamed]
            public int Position
            {
                get
                {
                    return mPosition;
                }
                set
                {
                    mPosition = value;
                }
            }

            [NotRenamed]
            public int Length
            {
                get
                {
                    return mLength;
                }
                // Protected, so only a stream's own writes and constructors change it.
                protected set
                {
                    mLength = value;
                }
            }
        }
    }
}

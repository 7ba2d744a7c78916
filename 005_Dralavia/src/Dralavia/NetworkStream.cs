/*
 * Declares network types that do no I/O and return fixed values. NetworkStream discards writes,
 * reads 0 bytes and reports no data. Socket reports 0 bytes available. TcpClient reports no data,
 * not connected and a null Client. DataAvailable and Connected return false on every call.
 */
using Dralavia.IO;
using System.IO;
using UnityEngine;

namespace Dralavia
{
    namespace Net
    {
        namespace Sockets
        {
            [NotConverted]
            [NotRenamed]
            public class NetworkStream : Dralavia.IO.Stream
            {
                [NotRenamed]
                public override void Write(byte[] buffer, int offset, int count)
                {
                }

                /// <summary>
                /// Returns 0 and leaves buffer untouched; this class never changes Position or
                /// Length.
                /// </summary>
                [NotRenamed]
                public override int Read(byte[] buffer, int offset, int count)
                {
                    return 0;
                }

                [NotRenamed]
                public override void Seek(int _Offset, SeekOrigin _Origin)
                {
                }

                [NotRenamed]
                public override byte ReadByte()
                {
                    return 0;
                }

                [NotRenamed]
                public bool DataAvailable
                {
                    get { return false; }
                }
            }
            [NotRenamed]
            [NotConverted]
            public class Socket
            {
                [NotRenamed]
                public int Available {
                    get { return 0; }
                }
			}
            [NotRenamed]
            [NotConverted]
            public class TcpClient
            {
                [NotRenamed]
                public bool DataAvailable
                {
                    get { return false; }
                }

                [NotRenamed]
                public bool Connected {
                    get { return false; }
                }

                /// <summary>
                /// Returns null, so callers reading Client.Available must check for null first.
                /// </summary>
                [NotRenamed]
                public Socket Client {
                    get { return null; }
                }
            }
        }
    }
}

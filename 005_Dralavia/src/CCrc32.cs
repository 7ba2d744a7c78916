/* Computes CRC32 data checksum of a data stream.
* Can be used to get the CRC32 over a stream if used with checked input/output
* streams.
*/

public class CCrc32
{
    /// <summary>
    /// Stored as a signed int; getCrc widens it to an unsigned value in a long.
    /// </summary>
    private int m_crc;

    /// <summary>
    /// The CRC-32 table of the reflected polynomial 0xEDB88320, filled once by the static
    /// constructor.
    /// </summary>
    private static int[] m_crcTable = new int[256];

    static CCrc32()
    {
        for (int n = 0; n < 256; n++)
        {
            uint c = (uint)n;
            for (int k = 0; k < 8; k++)
                c = (c & 1) != 0 ? 0xEDB88320 ^ (c >> 1) : c >> 1;
            m_crcTable[n] = (int)c;
        }
    }

    public long getCrc()
    {
        return (long)m_crc & 0xFFFFFFFF;
    }

    public void update(int bval)
    {
        int c = ~m_crc;

        // The unsigned cast gives a logical shift, so the sign bit does not smear into the upper
        // bits.
        c = m_crcTable[(c ^ bval) & 0xff] ^ (int)((uint)c >> 8);

        m_crc = ~c;
    }

    public void update(byte[] data, int off, int len)
    {
        int c = ~m_crc;

        for (int i = 0; i < len; i++)
            c = m_crcTable[(c ^ data[off + i]) & 0xff] ^ (int)((uint)c >> 8);

        m_crc = ~c;
    }

    public void update(byte[] data)
    {
        update(data, 0, data.Length);
    }
}

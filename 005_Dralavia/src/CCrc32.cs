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
    /// The table is allocated but never filled in the shown code, so every lookup yields 0.
    /// </summary>
    private static int[] m_crcTable = new int[256];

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

// Stand-in for the LZF decompressor (namespace Lzf, class LZF) that XmlDocument.LoadBinary calls;
// the library is not shipped with the project. Written from the LZF block format: a control byte
// below 32 starts a run of (ctrl + 1) literal bytes; otherwise its top 3 bits are the match
// length - 2 (7 means a further length byte follows), and its low 5 bits with the next byte give
// the distance - 1 back into the output, whose bytes are copied one by one (they may overlap).

namespace Lzf
{
	public class LZF
	{
		/// <summary>
		/// Decompresses input[inputOffset .. inputLength) into output[0 .. outputLength) and
		/// returns the number of bytes written, or 0 when the data is corrupt or does not fit.
		/// </summary>
		public int Decompress(byte[] input, int inputLength, uint inputOffset, byte[] output, int outputLength)
		{
			int ip = (int)inputOffset;
			int op = 0;
			while (ip < inputLength)
			{
				int ctrl = input[ip++];
				if (ctrl < 32)
				{
					int len = ctrl + 1;
					if (op + len > outputLength || ip + len > inputLength)
						return 0;
					System.Buffer.BlockCopy(input, ip, output, op, len);
					ip += len;
					op += len;
				}
				else
				{
					int len = ctrl >> 5;
					if (len == 7)
					{
						if (ip >= inputLength)
							return 0;
						len += input[ip++];
					}
					if (ip >= inputLength)
						return 0;
					int reference = op - ((ctrl & 0x1f) << 8) - input[ip++] - 1;
					len += 2;
					if (reference < 0 || op + len > outputLength)
						return 0;
					for (int i = 0; i < len; i++)
						output[op++] = output[reference++];
				}
			}
			return op;
		}
	}
}

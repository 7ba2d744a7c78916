/*
 * A plain value type holding a request string and a file name.
 */
namespace HarborMaster
{
	public struct Download
	{
		private string a;

		private string b;

		public string Request
		{
			get
			{
				return a;
			}
			set
			{
				a = value;
			}
		}

		public string FileName
		{
			get
			{
				return b;
			}
			set
			{
				b = value;
			}
		}
	}
}

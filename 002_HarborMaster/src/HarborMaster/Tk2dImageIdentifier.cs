/*
 * Pairs a display type with a sprite name to identify an image; both can be changed, and ToString
 * joins them as type, a bar, then name.
 */
namespace HarborMaster
{
	public class Tk2dImageIdentifier
	{
		private EDisplayType mDisplayType;
		private string mSpriteName;

		public Tk2dImageIdentifier(EDisplayType collection, string id)
		{
			this.mDisplayType = collection;
			this.mSpriteName = id;
		}
		
		public EDisplayType DisplayType
		{
			get { return this.mDisplayType; }
			set { this.mDisplayType = value; }
		}

		public string SpriteName
		{
			get { return this.mSpriteName; }
			set { this.mSpriteName = value; }
		}

		public override string ToString()
		{
			return this.mDisplayType.ToString() + "|" + this.mSpriteName;
		}
	}
}

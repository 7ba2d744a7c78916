using Dralavia.Utils;
using Dralavia.Xml;

namespace HarborMaster
{
	/// <summary>
	/// One "genericQuest" entry of GenericQuests.xml: the quest prefab name and the player levels
	/// ("min;max", both inclusive) it may spawn at.
	/// </summary>
	public class CGenericQuestConfig
	{
		public string resource;
		public IntRange levelRange;

		public CGenericQuestConfig(XmlNode _node)
		{
			XmlHelper.ParseString(_node, "resource", out resource);

			string levels;
			levelRange = XmlHelper.ParseString(_node, "levelRange", out levels) ? IntRange.Parse(levels) : new IntRange(0, int.MaxValue);
		}
	}
}

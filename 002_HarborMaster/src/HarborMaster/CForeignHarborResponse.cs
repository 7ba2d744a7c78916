/*
 * Holds a foreign harbor's game state and visit data, parsed from a JSON response where key "g"
 * carries the game and key "v" the visit data.
 */
using SimpleJSON;

namespace HarborMaster
{
	public class CForeignHarborData
	{
		public CSerializedGame game = new CSerializedGame();
		public CSerializedVisitData visitData = new CSerializedVisitData();
	}

	public class CForeignHarborResponse : CAsyncResponse
	{
		public const string NAME = "ForeignHarborResponse";
		/// <summary>
		/// Both parts start as fresh empty objects, so data and its members are not null even when
		/// nothing has been parsed.
		/// </summary>
		public CForeignHarborData data = new CForeignHarborData();

		public CForeignHarborResponse() : base("ForeignHarborResponse")
		{
		}

		public CForeignHarborResponse(JSONNode _node) : base("ForeignHarborResponse")
		{
			this.FromJson(_node);
		}

		public void FromJson(JSONNode _node)
		{
			this.data.game.FromJSON(_node.GetProp("g"));
			this.data.visitData.FromJSON(_node.GetProp("v"));
		}
	}
}

using SimpleJSON;


namespace HarborMaster
{
	/// <summary>
	/// Response class used for KeepAlive commands
	/// </summary>
	public class CKeepAliveResponse : CAsyncResponse
	{
		public const string NAME = "KeepAliveResponse";

		public CKeepAliveData data = new CKeepAliveData();


        public CKeepAliveResponse()
            : base(NAME)    
		{	
		}

        public CKeepAliveResponse(SimpleJSON.JSONNode _node)
            : base(NAME)
		{
			// Fields missing from the reply keep their defaults: serverTime -1 and an empty
			// message list.
			FromJson(_node);
		}

        public void FromJson(SimpleJSON.JSONNode _node)
		{
            //	parse node for server time
            if (_node["now"] != null)
            {
                // Server time is read as a 32-bit int.
                data.serverTime = _node["now"].AsInt;
            }

            //	parse nodes for transfer messages
            if (_node["t"] != null)
            {
                data.shipTransferMessages = CSerializedEntityList<CSerializedShipTransferMessage>.FromJSON(_node["t"], true);
            }
		}		
	}
}

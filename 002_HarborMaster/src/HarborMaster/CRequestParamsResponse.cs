/*
 * An asynchronous response named "RequestParamsResponse" that carries a JSON node of parameters.
 */
using SimpleJSON;

namespace HarborMaster {
public class CRequestParamsResponse : CAsyncResponse
{
	public const string NAME = "RequestParamsResponse";

    public JSONNode jsonParams = new JSONClass();

	//-------------------------------------------------------------------------
	public CRequestParamsResponse( JSONNode _jsonParams ) : base( NAME )
	{
		jsonParams = _jsonParams;
	}
}
}

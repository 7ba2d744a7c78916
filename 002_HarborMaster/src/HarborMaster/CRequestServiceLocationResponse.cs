/*
 * An asynchronous response that carries a service URL and a flag telling whether that location is
 * overridden.
 */
using SimpleJSON;

namespace HarborMaster {
public class CRequestServiceLocationResponse : CAsyncResponse
{
	public const string NAME = "RequestServiceLocationResponse";

	public bool		bIsOverridden;
	public string	url;
	
	//-------------------------------------------------------------------------
	public CRequestServiceLocationResponse( bool _bIsOverridden, string _url ) : base( NAME )
	{
		bIsOverridden = _bIsOverridden;
		url = _url;
	}
}
}

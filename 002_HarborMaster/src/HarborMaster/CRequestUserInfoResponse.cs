/*
 * An asynchronous response named "RequestUserInfoResponse" that carries the serialized user info.
 */
using SimpleJSON;

namespace HarborMaster {
public class CRequestUserInfoResponse : CAsyncResponse
{
    public const string NAME = "RequestUserInfoResponse";

		public CSerializedUserInfo data;

    //-------------------------------------------------------------------------
    public CRequestUserInfoResponse(CSerializedUserInfo _data ) : base( NAME )
    {
        data = _data;
    }
}
}

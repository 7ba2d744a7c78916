/*
 * Holds the inputs of a user-info request and turns them into a compact JSON object. The platform
 * id is always sent. The token, secret and device id are each added only when they are non-empty.
 */
namespace HarborMaster {
using SimpleJSON;
using UnityEngine;
 
public class CRequestUserInfoParams
{
    //-------------------------------------------------------------------------
    // Public
    //-------------------------------------------------------------------------
    public string   oauthToken = string.Empty;
    public string   oauthSecret = string.Empty;
    public string   deviceId = string.Empty;
    /// <summary>
    /// Filled in from the global platform id when the object is constructed.
    /// </summary>
    public int      platformId = CRGlobals.GetPlatformId();
 
    //-------------------------------------------------------------------------
    public CRequestUserInfoParams()
    {
    }
 
    //-------------------------------------------------------------------------
    public bool IsAnonymousRequest()
    {
        // A request counts as anonymous only when a device id is present and both the token and
        // the secret are empty.
        return string.IsNullOrEmpty( deviceId ) == false &&
               string.IsNullOrEmpty( oauthToken ) &&
               string.IsNullOrEmpty( oauthSecret );
    }
 
    //-------------------------------------------------------------------------
    public JSONNode Serialize()
    {
        JSONNode node = new JSONClass();
        // The "p" key is always written, while "t", "s" and "udid" are omitted when their value is
        // empty.
        node["p"].AsInt = platformId;
         
        if( string.IsNullOrEmpty( oauthToken ) == false )
            node["t"] = oauthToken;
 
        if( string.IsNullOrEmpty( oauthSecret ) == false )
            node["s"] = oauthSecret;
 
        if( string.IsNullOrEmpty( deviceId ) == false )
            node["udid"] = deviceId;
         
        return node;
    }
}
}

/*
 * Abstracts a portal plugin. Init takes a consumer key, secret and portal URI, and login and
 * register report success or an error string through delegates. The access token, token secret and
 * portal id are read through getters.
 */
using System;


namespace Dralavia.Plugins.Alvario
{
    public delegate void OnOAuthLoginResponeDelegate(Boolean _success, String _error);
    public delegate void OnOAuthRegisterResponeDelegate(Boolean _success, String _error);

    public interface ISollafenPluginWrapper
    {
        void Init(String _consumerKey, String _consumerSecret, String _portalUri);
        void OAuthLogin(String _username, String _password, OnOAuthLoginResponeDelegate _callback);
        void OAuthRegister(String _username, String _password, String _email, OnOAuthRegisterResponeDelegate _callback);
        String GetAccessToken();
        String GetAccessTokenSecret();
        String GetPortalId();
    }
}

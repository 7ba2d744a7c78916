// Stands in for the sign-in portal's plug-in component that the prefab "SollafenPluginWrapper" carries (ISollafenPluginWrapper).
// The portal can't be had here: every call is handed on to the project's own CDummySollafenPluginWrapper.
using Dralavia.Plugins.Alvario;
using UnityEngine;

public class SollafenPluginWrapper : MonoBehaviour, ISollafenPluginWrapper
{
    private ISollafenPluginWrapper m_Dummy = new CDummySollafenPluginWrapper();

    public void Init(string _consumerKey, string _consumerSecret, string _portalUri) { m_Dummy.Init(_consumerKey, _consumerSecret, _portalUri); }
    public void OAuthLogin(string _username, string _password, OnOAuthLoginResponeDelegate _callback) { m_Dummy.OAuthLogin(_username, _password, _callback); }
    public void OAuthRegister(string _username, string _password, string _email, OnOAuthRegisterResponeDelegate _callback) { m_Dummy.OAuthRegister(_username, _password, _email, _callback); }
    public string GetAccessToken() { return m_Dummy.GetAccessToken(); }
    public string GetAccessTokenSecret() { return m_Dummy.GetAccessTokenSecret(); }
    public string GetPortalId() { return m_Dummy.GetPortalId(); }
}

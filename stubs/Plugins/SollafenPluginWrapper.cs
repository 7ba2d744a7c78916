// Stands in for the sign-in portal's plug-in component that the prefab "SollafenPluginWrapper" carries (ISollafenPluginWrapper).
// The portal can't be had here: a plain sign-in stand-in. Register keeps the name, password and e-mail in a store of the
// process (a taken name is refused as the portal's field error); login succeeds only for a registered name with its
// password; the access token, its secret and the portal id are those of the signed-in account. Answers come a frame
// later, as the project's CDummySollafenPluginWrapper gives them.
using System;
using System.Collections.Generic;
using Dralavia.Plugins.Alvario;
using UnityEngine;

public class SollafenPluginWrapper : MonoBehaviour, ISollafenPluginWrapper
{
    private sealed class Account { public string Password, Email, Token, Secret, PortalId; }

    private static readonly Dictionary<string, Account> s_Accounts = new Dictionary<string, Account>();
    private Account m_SignedIn;

    public void Init(string _consumerKey, string _consumerSecret, string _portalUri) { }

    public void OAuthLogin(string _username, string _password, OnOAuthLoginResponeDelegate _callback)
    {
        Account account;
        m_SignedIn = s_Accounts.TryGetValue(_username ?? "", out account) && account.Password == _password ? account : null;
        bool success = m_SignedIn != null;
        CTweenUtils.CallDelayed(delegate { _callback(success, success ? string.Empty : "Wrong user name or password."); });
    }

    public void OAuthRegister(string _username, string _password, string _email, OnOAuthRegisterResponeDelegate _callback)
    {
        bool taken = s_Accounts.ContainsKey(_username ?? "");
        if (!taken)
        {
            m_SignedIn = s_Accounts[_username ?? ""] = new Account { Password = _password, Email = _email, Token = Guid.NewGuid().ToString("N"),
                Secret = Guid.NewGuid().ToString("N"), PortalId = (s_Accounts.Count + 1).ToString() };
        }
        CTweenUtils.CallDelayed(delegate { _callback(!taken, taken ? "{\"name\":\"This name is taken.\"}" : string.Empty); });
    }

    public string GetAccessToken() { return m_SignedIn != null ? m_SignedIn.Token : string.Empty; }
    public string GetAccessTokenSecret() { return m_SignedIn != null ? m_SignedIn.Secret : string.Empty; }
    public string GetPortalId() { return m_SignedIn != null ? m_SignedIn.PortalId : string.Empty; }
}

using System;
using UnityEngine;
using SimpleJSON;

using HarborMaster;

//*************************************************************************************
// Class
//*************************************************************************************
public class CLoginDataManager : CDralaviaManagerBase
{	//-------------------------------------------------------------------------
	// Enums
	//-------------------------------------------------------------------------
	public enum ELastLogin
	{
		FAILED = -1,
		NONE = 0,
		ANON,
		SUCCESS
	}

	//-------------------------------------------------------------------------
	// Constants
	//-------------------------------------------------------------------------
	public const bool ALWAYS_STORE_LOGIN_DATA = true;

	//-------------------------------------------------------------------------
	// Statics
	//-------------------------------------------------------------------------
	public static string PLAYERPREFS_KEY_LAST_LOGIN;
	public static string PLAYERPREFS_KEY_STORING_ALLOWED;
	public static string PLAYERPREFS_KEY_UDID;
	public static string PLAYERPREFS_KEY_LOGINDATA;

	private static CLoginDataManager s_instance;

	//-------------------------------------------------------------------------
	// Constructor
	//-------------------------------------------------------------------------
	/* static constructor */
	static CLoginDataManager ()
	{ PLAYERPREFS_KEY_LAST_LOGIN = "last";
	  PLAYERPREFS_KEY_STORING_ALLOWED = "store";
	  PLAYERPREFS_KEY_UDID = "udid";
	  PLAYERPREFS_KEY_LOGINDATA = "login";
	}

	/* constructor */
	public CLoginDataManager ()
	{
	}

	//-------------------------------------------------------------------------
	// Content
	//-------------------------------------------------------------------------
	private bool m_storingAllowed;

	private ELastLogin m_lastLogin;
	private string m_deviceId = string.Empty;
	private CLoginData m_loginData = new CLoginData();

	//-------------------------------------------------------------------------
	// Properties
	//-------------------------------------------------------------------------
	public static CLoginDataManager Instance
	{
		get
		{ return s_instance;
		}
	}

	//-------------------------------------------------------------------------
	// CDralaviaManagerBase
	//-------------------------------------------------------------------------
	protected override void OnAddManager ()
	{
		base.OnAddManager ();
		s_instance = this;
		LoadFromPlayerPrefs();
	}

	//-------------------------------------------------------------------------
	protected override void OnRemoveManager ()
	{
		base.OnRemoveManager ();
		s_instance = null;
	}

	//-------------------------------------------------------------------------
	// LoginDataManager
	//-------------------------------------------------------------------------
	public bool HasDeviceId ()
	{
		return !string.IsNullOrEmpty (m_deviceId);
	}

	//-------------------------------------------------------------------------
	public string GetOrCreateDeviceId ()
	{ if (HasDeviceId ()) return deviceId;

		deviceId = CExternalInterfaceManager.Instance.GetUniqueDeviceIdentifier ();
		return deviceId;
	}

	//-------------------------------------------------------------------------
	public bool HasUsernameAndPassword ()
	{
		return !string.IsNullOrEmpty (m_loginData.portalUsername) && !string.IsNullOrEmpty (m_loginData.portalPassword);
	}

	//-------------------------------------------------------------------------
	public ELastLogin lastLogin
	{
		get
		{ return m_lastLogin;
		}

		set
		{
			m_lastLogin = value;
			PlayerPrefs.SetInt (PLAYERPREFS_KEY_LAST_LOGIN, Convert.ToInt32 (m_lastLogin));
		}
	}

	//-------------------------------------------------------------------------
	public bool storingLoginDataAllowed
	{
		get
		{ return (m_storingAllowed) ? true : ((ALWAYS_STORE_LOGIN_DATA) ? true : false);
		}

		set
		{
			m_storingAllowed = value || ALWAYS_STORE_LOGIN_DATA;
			PlayerPrefs.SetInt (PLAYERPREFS_KEY_STORING_ALLOWED, Convert.ToInt32 (m_storingAllowed));

			if (!m_storingAllowed)
			{
				DeleteStoredLoginData ();
			}
		}
	}

	//-------------------------------------------------------------------------
	public string deviceId
	{
		get
		{ return m_deviceId;
		}

		set
		{
			m_deviceId = value;
			PlayerPrefs.SetString (PLAYERPREFS_KEY_UDID, m_deviceId);
		}
	}

	//-------------------------------------------------------------------------
	public string portalPassword
	{
		get
		{ return m_loginData.portalPassword;
		}

		set
		{ m_loginData.portalPassword = value;
		}
	}

	//-------------------------------------------------------------------------
	public string portalUsername
	{
		get
		{ return m_loginData.portalUsername;
		}

		set
		{ m_loginData.portalUsername = value;
		}
	}

	//-------------------------------------------------------------------------
	public string portalEmail
	{
		get
		{ return m_loginData.portalEmail;
		}

		set
		{ m_loginData.portalEmail = value;
		}
	}

	//-------------------------------------------------------------------------
	public void ClearAndStorePassword ()
	{
		m_loginData.portalPassword = string.Empty;
		StoreLoginDataIfAllowed ();
	}

	//-------------------------------------------------------------------------
	public void ClearAndStoreLoginData ()
	{
		m_loginData.portalPassword = string.Empty;
		m_loginData.portalUsername = string.Empty;
		m_loginData.portalEmail = string.Empty;
		StoreLoginDataIfAllowed ();
	}

	//-------------------------------------------------------------------------
	private void DeleteStoredLoginData ()
	{ PlayerPrefs.DeleteKey (PLAYERPREFS_KEY_LOGINDATA);
	}

	//-------------------------------------------------------------------------
	public void StoreLoginDataIfAllowed ()
	{ if (!storingLoginDataAllowed) return;

		try
		{ JSONNode l_json = m_loginData.Serialize ();

			string _text = l_json.ToString ();
			string _crypt = CEncryptionUtils.EncryptString (_text);
			PlayerPrefs.SetString (PLAYERPREFS_KEY_LOGINDATA, _crypt);

#if UNITY_EDITOR
			CDralaviaDebug.Log ("StoreData: Crypt: " + _crypt);
#endif
		}
		catch (Exception _ex)
		{ m_storingAllowed = false;
			CDralaviaDebug.LogError ("Could not store LoginData to PlayerPrefs: " + _ex);
		}
	}

	//-------------------------------------------------------------------------
	private void LoadFromPlayerPrefs ()
	{
		if (PlayerPrefs.HasKey (PLAYERPREFS_KEY_STORING_ALLOWED))
		{
			try
			{
				m_storingAllowed = Convert.ToBoolean (PlayerPrefs.GetInt (PLAYERPREFS_KEY_STORING_ALLOWED));
			}
			catch (Exception _ex)
			{
				m_storingAllowed = false;
				CDralaviaDebug.LogError ("Could not load PLAYERPREFS_KEY_STORING_ALLOWED as boolean from PlayerPrefs: " + _ex);
			}
		}

		if (PlayerPrefs.HasKey (PLAYERPREFS_KEY_LAST_LOGIN))
		{
			try
			{
				m_lastLogin = (ELastLogin) Convert.ToInt32 (PlayerPrefs.GetInt (PLAYERPREFS_KEY_LAST_LOGIN));
			}
			catch (Exception _ex)
			{
				m_lastLogin = ELastLogin.NONE;
				CDralaviaDebug.LogError ("Could not load PLAYERPREFS_KEY_LAST_LOGIN as boolean from PlayerPrefs: " + _ex);
			}
		}

		if (PlayerPrefs.HasKey (PLAYERPREFS_KEY_UDID))
		{
			try
			{
				m_deviceId = PlayerPrefs.GetString (PLAYERPREFS_KEY_UDID);
			}
			catch (Exception _ex)
			{
				CDralaviaDebug.LogError ("Could not load PLAYERPREFS_KEY_UDID from PlayerPrefs: " + _ex);
			}
		}

		if (PlayerPrefs.HasKey (PLAYERPREFS_KEY_LOGINDATA))
		{ string _crypt = PlayerPrefs.GetString (PLAYERPREFS_KEY_LOGINDATA);

			if (!string.IsNullOrEmpty (_crypt))
			{
				try
				{ string _text = CEncryptionUtils.DecryptString (_crypt);
					JSONNode l_json = JSON.Parse (_text);
					m_loginData.DeSerialize (l_json);

#if UNITY_EDITOR
					CDralaviaDebug.Log ("RetrieveData: Crypt: " + _crypt);
#endif
				}
				catch (Exception _ex)
				{
					CDralaviaDebug.LogError ("Could not load PLAYERPREFS_KEY_LOGINDATA from PlayerPrefs: " + _ex);
				}
			}
		}
	}
}

#if UNITY_ANDROID
#define UNITY_ANDROID_OR_FB
#endif

#if UNITY_FACEBOOK
#define UNITY_ANDROID_OR_FB
#endif

using System;
using System.Collections;
using System.Security.Cryptography;
using System.Text;
using UnityEngine;
using System.Collections.Generic;



public class PaymentCommunication : MonoBehaviour
{
	public static PaymentCommunication Instance
	{
		get
		{
			if( s_Instance == null )
			{
				CDralaviaDebug.LogWarning( "PaymentCommunication not exists" );
			}

			return s_Instance;
		}
	}

	public enum EResponseType
	{
		REQUEST_FAILED = -1,
		NONe = 0,
		OK = 2,
		REFUSED = 3
	}

	public CDralaviaGenericDelegate<System.Action<EResponseType, string>> delegatePaymentResponse;

    protected static PaymentCommunication s_Instance;

    public static void Init()
    {
		GameObject go = new GameObject( "PaymentCommunication" );
		s_Instance = go.AddComponent<PaymentCommunication>();
		DontDestroyOnLoad( go );
	}

    #region DON'T TOUCH THIS!

    readonly string secretKey = "SECRET_KEY_PLACEHOLDER";
#pragma warning disable
    private int gameId;
#pragma warning restore

    private string country;

#pragma warning disable
    private int server;
#pragma warning restore

    private int userId;

    #endregion DON'T TOUCH THIS!

    public void SetUserData(string _gameId, string _country, string _server, string _user)
    {


        int gameId = Convert.ToInt32(_gameId);
        int server = Convert.ToInt32(_server);
        int user = Convert.ToInt32(_user);


        Instance.SetUserData(gameId, _country, server, user);

    }

    public void SetUserData(int _gameId, string _country, int _server, int _user)
    {
        CDralaviaDebug.Assert(_country != null);

        gameId = _gameId;
        country = _country;
        server = _server;
        userId = _user;

        CDralaviaDebug.Log("SetUserData gameId " + gameId + " country " + country + " server " + server + " userId " + userId);
    }

    public bool useLocalDummyBackend;

    string PaymentUrl
    {
        get
        {
            if (useLocalDummyBackend)
                return CRGlobals.GAME_SERVICES_BASEURL + "/mobilepay.php";
            return CRGlobals.MOBILE_PAYMENT_URL;
        }
    }

	public int PayArtId
	{
		get
		{
			int PayArtId = 64;
			if( Application.isEditor ) PayArtId = 71;

			if( Application.platform == RuntimePlatform.Android ) PayArtId = 71;
			return PayArtId;
		}
	}
    public void PaymentRequest(string packageId, string shopReceipt)
    {
        StartCoroutine(PaymentRequest( userId, gameId, country, server, PayArtId, packageId, shopReceipt ) );
    }

    IEnumerator PaymentRequest( int userId, int gameId, string country, int server, int payArtId, string packageId, string shopReceipt)
    {
        if (!CRGlobals.ALVARIO_INTERACTION_ENABLED)
        {
            yield return new WaitForSeconds(2f);
            DispatchPaymentResponse(EResponseType.REFUSED, "refused");
        }
        else
        {


            string hashBase = "SALT_PLACEHOLDER"
                            + secretKey
                            + userId
                            + gameId
                            + country
                            + server
                            + payArtId
                            + packageId;

            UTF8Encoding utf8Encoding = new UTF8Encoding();
            byte[] encodedBytes = utf8Encoding.GetBytes(hashBase);

            MD5CryptoServiceProvider x = new MD5CryptoServiceProvider();
            byte[] hash = x.ComputeHash(Encoding.UTF8.GetBytes(hashBase.ToString()));
            var hashString = BitConverter.ToString(hash).Replace("-", string.Empty).ToLower();

            WWWForm form = new WWWForm();
            form.AddField("user", userId);
            form.AddField("game", gameId);
            form.AddField("land", country);
            form.AddField("server", server);
            form.AddField("payart", payArtId);
            form.AddField("packid", packageId);
            form.AddField("hash", hashString);
            form.AddField("request", shopReceipt);
            WWW www = new WWW(PaymentUrl, form);
  

            yield return www;


            if (www.error != null)
            {
                DispatchPaymentResponse(EResponseType.REQUEST_FAILED, www.error);
            }
            else
            {
                PaymentCallback(www.text);
            }
        }

    }

    void PaymentCallback(string response)
    {
        if (response == "ok")
        {
            DispatchPaymentResponse( EResponseType.OK, response );
        }
        else
        {
            DispatchPaymentResponse( EResponseType.REFUSED, response );
        }
    }

    void DispatchPaymentResponse( EResponseType _type, string _response )
    {
        if (delegatePaymentResponse != null && delegatePaymentResponse.Valid)
        {
            delegatePaymentResponse.Invoke(_type, _response);
        }
    }
}

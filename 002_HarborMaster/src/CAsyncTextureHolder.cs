/*
 * Caches a texture loaded from a URL. GetPictureAsync answers at once from the cache; otherwise it
 * queues an HTTP request that carries the caller's callback as user data. OnPictureReceived then
 * stores the decoded texture and passes it on.
 */
using System;
using UnityEngine;
using Dralavia.Http;



/// <summary>
/// Provides a container used to hold remote textures that are retrieved asynchronously
/// </summary>
public class CAsyncTextureHolder
{
	protected string m_PictureUrl;
	public string PictureUrl
	{
		get { return m_PictureUrl; }
		set { m_PictureUrl = value; }
	}

	protected Texture m_PictureTexture;
	public Texture PictureTexture
	{
		get { return m_PictureTexture; }
		set { m_PictureTexture = value; }
	}


	public void GetPictureAsync(Action<Texture> _callback)
	{
		if(PictureTexture != null)
		{
			_callback(PictureTexture);
			return;
		}

		CHttpRequestManager2.Instance.AddRequest(PictureUrl, OnPictureReceived, _callback);
	}


	private void OnPictureReceived(CHttpRequest2 _request)
	{
		if(_request != null && !_request.HasErrors())
		{
			try
			{
				PictureTexture = _request.GetPicture().texture;
			}
			catch(Exception e)
			{
				CDralaviaDebug.LogError("Error creating friend picture texture: " + e.ToString());
			}
		}
		else
		{
			CDralaviaDebug.LogWarning("Error retrieving friend image! " + (_request != null ? "Request Error: " + _request.GetError() : "Request is null"));
		}

		// The callback is read back from the request's user data, where GetPictureAsync placed it.
		// After a failed load it receives the current, possibly null, texture.
		Action<Texture> aTextureCallback = _request.m_UserData as Action<Texture>;
		
		if(aTextureCallback != null)
		{
			aTextureCallback(PictureTexture);
		}
	}
}

using System;

namespace Dralavia.Http
{
	/// <summary>
	/// Downloads a URL into a file. The transfer runs through CHttpRequestManager2; OnDone gets the
	/// file when the body has been written, or null when the download failed.
	/// </summary>
	public class Request
	{
		public Uri m_Uri;
		public string Method;
		public int WriteTimeout;
		public int ReadTimeout;
		public CDralaviaFile ResponseToFile;
		public Action<CDralaviaFile> OnDone;

		public Request(string _method, string _url)
		{
			Method = _method;
			m_Uri = new Uri(_url);
		}

		/// <summary>
		/// Starts the request; it always completes asynchronously through CHttpRequestManager2.
		/// </summary>
		public void Send(bool _synchronous)
		{
			CHttpRequestManager2.Instance.AddRequest(m_Uri.AbsoluteUri, OnRequestDone);
		}

		private void OnRequestDone(CHttpRequest2 _request)
		{
			CDralaviaFile file = null;
			if (!_request.HasErrors())
			{
				file = ResponseToFile;
				if (file != null)
				{
					byte[] body = _request.www.bytes;
					file.Write(body.Length, body);
				}
			}
			else
			{
				CDralaviaDebug.LogWarning("Request: download of " + m_Uri + " failed: " + _request.GetError());
			}

			if (OnDone != null)
			{
				OnDone(file);
			}
		}
	}
}

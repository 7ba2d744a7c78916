/*
 * Wraps one HTTP GET or form POST around Unity's WWW and is driven by the request manager calling
 * HandleRequest each update, which then invokes mCallback. The state moves from NotStarted to
 * InProgress and then to Done, or into Error. From Error the next poll starts a fresh transfer,
 * until the retries run out and the state becomes ErrorFatal. Abort sets Aborted and drops the
 * callback and user data. Ids come from a static counter shared by every instance.
 */
using System;
using UnityEngine;
using Dralavia.Http;

namespace Dralavia.Http
{
	public class CHttpRequest2
	{
		public enum EState
		{
			NotStarted,
			InProgress,
			Error,
			ErrorFatal,
			Done,
			Aborted,
		}
		
		protected EState mState = EState.NotStarted;

		/// <summary>
		/// Each constructor copies this counter into uid and then increments it, so ids run 0, 1, 2
		/// in creation order across all requests.
		/// </summary>
		public static long nextUID = 0;
		public long uid;
		
		public CHttpRequest2(string _Url, Action<CHttpRequest2> _Callback)
		{
			this.uid = nextUID;
			
			nextUID++;
			
			this.mCallback = _Callback;
			this.mUrl = _Url;
		}
		
		public CHttpRequest2(string _Url, Action<CHttpRequest2> _Callback, object _UserData)
		{
			this.uid = nextUID;

			nextUID++;
			
			this.mCallback = _Callback;
			this.mUrl = _Url;
			this.m_UserData = _UserData;
		}
		
		protected string mUrl = null;
		public string url
		{
			get { return this.mUrl; }
		}

		protected WWWForm mForm = null;
		public WWWForm form
		{
			get { return this.mForm; }
			set { this.mForm = value; }
		}

		/// <summary>
		/// Remaining retries; with NUM_RETRIES at 2 the third failed attempt is the one that turns
		/// fatal, so a request starts at most three times.
		/// </summary>
		protected int mNumRetries = CHttpRequestManager2.NUM_RETRIES;
		
		
		internal WWW mWWW = null;
		public WWW www
		{
			get { return this.mWWW; }
		}

		/// <summary>
		/// The finished transfer; its text is the response body.
		/// </summary>
		public WWW m_Response
		{
			get { return this.mWWW; }
		}

		/// <summary>
		/// The finished transfer read as a picture; its texture holds the image.
		/// </summary>
		public WWW GetPicture()
		{
			return this.mWWW;
		}
		
		internal Action<CHttpRequest2> mCallback = null;
		
		public object m_UserData = null;
		
		protected TimeSpan mDuration = TimeSpan.Zero;
		public TimeSpan duration
		{
			get { return this.mDuration; }
		}
		
		protected DateTime mStartTime;
		private bool mTimeoutOccured = false;
		
		internal void Begin()
		{
			CDralaviaDebug.Log("CHttpRequest2 [" + this.uid + "]: Begin: " + this.mUrl);
			
			// On a retry the previous transfer is disposed before a new one replaces it.
			if (this.mWWW != null)
			{
				this.mWWW.Dispose();
			}
			
			// No form means a GET; a form makes WWW send a POST with its fields.
			if (this.mForm == null)
			{
				this.mWWW = new WWW(this.mUrl);
			}
			else
			{
				this.mWWW = new WWW(this.mUrl, this.mForm);
			}
			
			// Every attempt gets a fresh timer and timeout flag, so the timeout applies per
			// attempt rather than to the request as a whole.
			this.mTimeoutOccured = false;
			this.mStartTime = DateTime.UtcNow;
			this.mDuration = TimeSpan.Zero;
			this.mState = EState.InProgress;
		}
		
		internal EState HandleRequest()
		{
			// Start request or retry request?
			if (this.mState == EState.NotStarted || this.mState == EState.Error)
			{
				this.Begin();
			}
			
			// Request in progress
			if (this.mState == EState.InProgress)
			{
				// Update duration
				this.mDuration = DateTime.UtcNow - this.mStartTime;
				
				// Request finished?
				if (this.mWWW.isDone)
				{
					if (!string.IsNullOrEmpty(this.mWWW.error))
					{
						this.mState = EState.Error;

						CDralaviaDebug.LogWarning("CHttpRequest2 [" + this.uid + "]: Fatal: " + this.mWWW.error);
					}
					else
					{
						this.mState = EState.Done;
					}
				}	
				// Request timeout?
				else if (this.mDuration.TotalSeconds > CHttpRequestManager2.REQUEST_TIMEOUT)
				{
					CDralaviaDebug.LogWarning("CHttpRequest2 [" + this.uid + "]: Timeout");
					
					this.mTimeoutOccured = true;
					this.mState = EState.Error;
				}
				
				// Retry request?
				if (this.mState == EState.Error)
				{
					// Pre-decrement: with 2 retries left the values go 1, 0, then -1 on the third
					// failure, which is fatal.
					if (--this.mNumRetries < 0)
					{
						this.mState = EState.ErrorFatal;

						CDralaviaDebug.LogWarning("CHttpRequest2 [" + this.uid + "]: Fatal: " + this.mWWW.error);
					}
				}
			}
			
			return this.mState;
		}
		
		public void Abort()
		{
			// The callback is cleared, so the manager invokes nothing for an aborted request even
			// if it is polled again.
			this.mState = EState.Aborted;
			
			this.mCallback = null;
			this.m_UserData = null;
			
			if (this.mWWW != null)
			{
				this.mWWW.Dispose();
			}
		}
		
		public bool HasErrors()
		{
			// A timeout is checked first because a timed-out WWW need not carry any error text.
			if (this.mTimeoutOccured)
			{
				return true;
			}
			
			if (this.mWWW != null)
			{
				return !string.IsNullOrEmpty(this.mWWW.error);
			}
			
			return false;
		}
		
		public string GetError()
		{
			// Returns a fixed text for timeouts, otherwise WWW's error, which may be null or empty
			// when the transfer succeeded.
			if (this.mTimeoutOccured)
			{
				return "Request Timeout";
			}
			
			if (this.mWWW != null)
			{
				return this.mWWW.error;
			}
			
			return string.Empty;
		}
	}
}

/*
 * Queues CHttpRequest2 objects and drives them from the manager update loop. Each update first
 * drops requests marked for removal. It then moves requests that failed in the previous update to
 * the end of the list. Finally it polls only the first NUM_CONCURRENT_REQUESTS entries in list
 * order. Finished and fatally failed requests get their callback once and are removed on the
 * following update. The uid map lets AbortRequest find a request by the id AddRequest returned,
 * and Instance is set only while the manager is added.
 */
using System;
using System.Collections.Generic;

namespace Dralavia.Http
{
	public class CHttpRequestManager2 : CDralaviaManagerBase 
	{
		public const int NUM_CONCURRENT_REQUESTS = 3;		// Max number of requests that are executed simultaneously
		public const int NUM_RETRIES = 2;
		public const int REQUEST_TIMEOUT = 20;				// Timeout in seconds
		private static CHttpRequestManager2 msInstance;
		
		/// <summary>
		/// List order is priority: only the leading entries are polled each update, later ones wait
		/// untouched.
		/// </summary>
		private List<CHttpRequest2> mRequestList = new List<CHttpRequest2>();
		private Dictionary<long, CHttpRequest2> mUIDRequestMap = new Dictionary<long, CHttpRequest2>();
		/// <summary>
		/// Removals are deferred to the next update so the list is never changed while the
		/// processing loop walks it.
		/// </summary>
		private List<CHttpRequest2> mRemoveList = new List<CHttpRequest2>();
		/// <summary>
		/// Requests that failed this update; they are moved to the back of the queue at the start
		/// of the next one.
		/// </summary>
		private List<CHttpRequest2> mRetryList = new List<CHttpRequest2>();

		public CHttpRequestManager2()
		{
		}

		public static CHttpRequestManager2 Instance
		{
			get { return msInstance; }
		}

		protected override void OnAddManager()
    	{
    		base.OnAddManager();
			
			msInstance = this;
    		
			CDralaviaDebug.Log("Initializing CHttpRequest2Manager: NUM_CONCURRENT_REQUESTS: " + NUM_CONCURRENT_REQUESTS + " NUM_RETRIES: " + NUM_RETRIES);

    	}

		protected override void OnRemoveManager()
    	{
    		msInstance = null;
    		
    		base.OnRemoveManager();
    	}

		public long AddRequest(string _Url, Action<CHttpRequest2> _Callback)
		{
			CHttpRequest2 request = new CHttpRequest2(_Url, _Callback);
			
			return this.AddRequest(request);
		}
		
		public long AddRequest(string _Url, Action<CHttpRequest2> _Callback, object _UserData)
		{
			CHttpRequest2 request = new CHttpRequest2(_Url, _Callback, _UserData);
			
			return this.AddRequest(request);
		}
		
		public long AddRequest(CHttpRequest2 _request)
		{
			this.mRequestList.Add(_request);
			
			// The indexer overwrites an existing entry, so adding a request with a uid already
			// present replaces it in the map but leaves both in the list.
			this.mUIDRequestMap[_request.uid] = _request;
			
			return _request.uid;
		}
		
		public void AbortRequest(long _uid)
		{
			CHttpRequest2 request = null;
			
			// An unknown uid is ignored; a known one is aborted at once but stays in the list
			// until the next update removes it.
			this.mUIDRequestMap.TryGetValue(_uid, out request);
			
			if (request != null)
			{
				request.Abort();
				
				this.mRemoveList.Add(request);
			}
		}
		
		protected override void OnUpdateManager(float _TimeElapsed)
		{
			base.OnUpdateManager(_TimeElapsed);
			
			// Remove dead requests first
			this.RemoveRequests();
			
			// Retry
			this.RetryRequests();
			
			// Process all requests
			{
				int activeRequests = 0;
				
				// Every polled entry counts toward the limit, whatever its state, so with five
				// queued requests only the first three run. When one finishes it is removed next
				// update, and the fourth moves into the window.
				for(int i = 0; i < this.mRequestList.Count; i++)
				{
					this.ProcessRequest(this.mRequestList[i]);
					
					activeRequests++;
					
					// Enough concurrent requests?
					if (activeRequests >= CHttpRequestManager2.NUM_CONCURRENT_REQUESTS)
					{
						break;
					}
				}
			}
		}
		
		private void ProcessRequest(CHttpRequest2 request)
		{
			CHttpRequest2.EState state = request.HandleRequest();

			switch (state)
			{
				// Aborted and NotStarted states fall through with no action; aborted requests are
				// already on the remove list.
				case CHttpRequest2.EState.InProgress:
				break;
				
				// Error? Retry the request
				case CHttpRequest2.EState.Error:
					this.mRetryList.Add(request);
				break;
				
				// Fatal error? We give up
				case CHttpRequest2.EState.ErrorFatal:
					// Call the request's callback
					if (request.mCallback != null)
					{
						request.mCallback(request);
					}
					
					this.mRemoveList.Add(request);
				break;
				
				// Request finished
				case CHttpRequest2.EState.Done:
					// Call the request's callback
					if (request.mCallback != null)
					{
						request.mCallback(request);
					}
						
					this.mRemoveList.Add(request);
				break;
			}
		}

		private void RetryRequests()
		{
			for(int i = 0; i < this.mRetryList.Count; i++)
			{
				CHttpRequest2 request = this.mRetryList[i];
				
				// Move the request to the end of the current queue
				if (this.mRequestList.Remove(request))
				{
					this.mRequestList.Add(request);
				}
			}
			
			this.mRetryList.Clear();
		}
		
		private void RemoveRequests()
		{
			for(int i = 0; i < this.mRemoveList.Count; i++)
			{
				CHttpRequest2 request = this.mRemoveList[i];
				
				// Remove Callback in case the callback holds a reference to the class instance which called AddRequest() 
				request.mCallback = null;
				 
				this.mRequestList.Remove(request);
				
				this.mUIDRequestMap.Remove(request.uid);
			}
			
			this.mRemoveList.Clear();
		}
	}
}

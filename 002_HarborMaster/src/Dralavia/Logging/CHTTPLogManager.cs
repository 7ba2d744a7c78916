/*
 * Collects log entries in a small queue and, once Started is set, sends them every
 * PUSH_INTERVAL_SECONDS as one form POST through CHttpRequestManager2. Entries are dropped when
 * the queue is full or an entry with the same data hash is already queued. After
 * MAX_LOGS_UNTIL_DEACTIVATION accepted entries the manager deactivates and no code here turns it
 * back on. The response is ignored.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using SimpleJSON;
using Dralavia.Http;
using HarborMaster;

namespace Dralavia.Logging
{
	public class CHTTPLogManager : CDralaviaManagerBase
	{
		public const string NAME = "CHTTPLogManager";
		public const float PUSH_INTERVAL_SECONDS = 5.0f;
		public const int MAX_QUEUE_LENGTH = 5;
		public const int MAX_LOGS_UNTIL_DEACTIVATION = 20;

		private static CHTTPLogManager msInstance;
		public bool Started;

		public string loggingServiceURL;
		
		private bool mActive = true;
		private Queue<CHTTPLogEntry> mLogEntries = new Queue<CHTTPLogEntry>();
		/// <summary>
		/// Counts accepted entries over the manager's life, not the queue length, so pushing does
		/// not reset it.
		/// </summary>
		private int mLogsProduced = 0;
		private float mTimeToNextPush = PUSH_INTERVAL_SECONDS;
		
		public CHTTPLogManager()
		{
		}

		public static CHTTPLogManager Instance
		{
			get { return CHTTPLogManager.msInstance; }
		}

		#region DRALAVIA

		protected override void OnAddManager()
		{
			base.OnAddManager();
			
			CHTTPLogManager.msInstance = this;
		}

		protected override void OnRemoveManager()
		{
			base.OnRemoveManager();
			
			CHTTPLogManager.msInstance = null;
		}

		public void AddLogEntry(CHTTPLogEntry _entry)
		{
			// Manager deactivated -> Do nothing
			if (!this.mActive)
			{
				return;
			}
			
			// Queue full?
			if (this.mLogEntries.Count >= MAX_QUEUE_LENGTH)
			{
				return;
			}
			
			// Calc entry hash
			_entry.CalculateHash();
			
			// Skip entries which are already on the queue
			foreach(CHTTPLogEntry e in this.mLogEntries.ToArray())
			{
				if (e.logDataHash == _entry.logDataHash)
				{
					return;
				}
			}
			
			this.mLogEntries.Enqueue(_entry);
			
			this.mLogsProduced++;
			
			// Deactivate the manager if we already produced a sufficient amount of log entries
			if (this.mLogsProduced >= CHTTPLogManager.MAX_LOGS_UNTIL_DEACTIVATION)
			{
				this.mActive = false;
			}
		}
		
		protected override void OnUpdateManager(float aTimeElapsed)
		{
			base.OnUpdateManager(aTimeElapsed);
			
			if (!this.Started) {
				return;
			}

			// The countdown runs only while Started; the push resets it, so pushes happen about
			// every five seconds.
			this.mTimeToNextPush -= aTimeElapsed;

			if(this.mTimeToNextPush < 0)
			{
				this.PushLogEntries();
			}
		}
		
		#endregion
		
		#region Standard
		
		public void PushLogEntries()
		{
			// The timer is reset before any early return, so with nothing to send, no request
			// manager or no URL the entries wait a full interval for the next try.
			this.mTimeToNextPush = PUSH_INTERVAL_SECONDS;
			
			// Nothing to push?
			if (this.mLogEntries.Count == 0)
			{
				return;
			}
			
			if (Dralavia.Http.CHttpRequestManager2.Instance == null)
			{
				return;
			}
			
			if (this.loggingServiceURL == null)
			{
				return;
			}

			// Aggregate JSON-Data
			JSONArray itemArray = new JSONArray();
			
			// The whole queue is drained into a single JSON array, so one request carries every
			// pending entry.
			while(this.mLogEntries.Count > 0)
			{
				CHTTPLogEntry entry = this.mLogEntries.Dequeue();
				itemArray.Add(entry.Serialize());
			}
			
			// Serializer JSON
			string jsonString = itemArray.ToString();
			
			// The sum field is the MD5 of the message text joined with the value
			// CMiscUtils.Calculate derives from NAME.
			string postDataHash = CMiscUtils.MD5(jsonString + CMiscUtils.Calculate(CHTTPLogManager.NAME));

			WWWForm wwwForm = new WWWForm();
			wwwForm.AddField("msg", jsonString);
			wwwForm.AddField("sum", postDataHash);
			
			// Create the request
			CHttpRequest2 request = new CHttpRequest2(this.loggingServiceURL, this.OnRequestDone);
			request.form = wwwForm;

			CHttpRequestManager2.Instance.AddRequest(request);
		}
		
		public void OnRequestDone(CHttpRequest2 _request)
		{
			// Do nothing on success or error
		}
		
		#endregion
		
	}
}

/*
 * Queues popup logics and starts them one at a time from the manager update. A logic starts only
 * when all of these hold: no level is loading, no loading screen is enabled, the
 * activated-minus-deactivated popup count is zero, the queue is non-empty and the cooldown has
 * expired. Popups report themselves through PopupLogicActivated and PopupLogicDeactivated. Queued
 * entries can be found or removed by logic type or by the params identifier.
 */
using UnityEngine;
using System.Collections.Generic;
using HarborMaster;
using System;

namespace HarborMaster
{
	public class CLogicQueueManager : CDralaviaManagerBase
	{
		/// <summary>
		/// Popup counters accumulated between updates; OnUpdateManager nets deactivations against
		/// activations and resets the deactivation count.
		/// </summary>
		private int logicsToBeActivated = 0;
		private int logicsToBeDeactivated = 0;
		/// <summary>
		/// Counted in manager updates rather than seconds.
		/// </summary>
		private int popupCooldown = 0;

		private static CLogicQueueManager dm = null;
		
		private List<LogicQueueEntry> queuedLogic = new List<LogicQueueEntry>();

		public static CLogicQueueManager Instance
		{
			get	{ return dm;	}
		}

		public CLogicQueueManager ()
		{
		}

		/// <summary>
		/// Replaces the list, dropping every queued entry; logics that are already active are not
		/// affected.
		/// </summary>
		public void ClearQueue()
		{
			queuedLogic = new List<LogicQueueEntry>();
		}

		public void QueueLogic<T>(CLogicParams parameters)
		{
			LogicQueueEntry entry = new LogicQueueEntry();
			entry.SetLogicType(typeof(T));
			entry.SetParams(parameters);
			queuedLogic.Add(entry);
		}

		public void QueueLogic<T>() where T : CLogic
		{
			LogicQueueEntry entry = new LogicQueueEntry();
			entry.SetLogicType(typeof(T));
			queuedLogic.Add(entry);
		}

		public void QueueLogic(Type logicType)
		{
			LogicQueueEntry entry = new LogicQueueEntry();
			entry.SetLogicType(logicType);
			queuedLogic.Add(entry);
		}

		public void QueueLogic(System.Type logicType, CLogicParams parameters)
		{
			LogicQueueEntry entry = new LogicQueueEntry();
			entry.SetLogicType(logicType);
			entry.SetParams(parameters);
			queuedLogic.Add(entry);
		}

		/// <summary>
		/// Tries to remove an active logic first. Only if none was removed does it scan the queue,
		/// dropping the first entry whose params carry the identifier. Entries without params never
		/// match.
		/// </summary>
		public void RemoveQueuedOrActiveLogic(string _identifier)
		{
			bool removedActive = CLogicManager.Instance.RemoveLogicByIdentifier(_identifier);
			if(removedActive == false)
			{
				for(int i = 0; i < queuedLogic.Count;i++)
				{
					LogicQueueEntry entry = queuedLogic[i];

					if(entry.GetParams() != null)
					{
						if(entry.GetParams().m_Identifier == _identifier)
						{
							queuedLogic.Remove(entry);
							break;
						}
					}
				}
			}
		}

		public void PopupLogicActivated()
		{
			logicsToBeActivated++;
		}

		/// <summary>
		/// Compares types exactly, so a queued subclass of T does not count as T.
		/// </summary>
		public bool IsLogicQueuedOrActive<T>() where T : CLogic
		{
			if(CLogicManager.Instance.GetLogic<T>() != null)
			{
				return true;
			}

			foreach (LogicQueueEntry entry in queuedLogic)
			{
                if (entry.GetLogicType() == typeof(T))
                {
					return true;
				}
			}

			return false;
		}

		public bool IsLogicQueuedOrActive(string _identifier)
		{
			if(CLogicManager.Instance.GetLogicByIdentifier(_identifier) != null)
			{
				return true;
			}
			
			foreach (LogicQueueEntry entry in queuedLogic)
			{
				if(entry.GetParams() == null)
				{
					continue;
				}
				if(entry.GetParams().m_Identifier == _identifier)
				{
					return true;
				}
			}
			
			return false;
		}
		
		/// <summary>
		/// Logs an error when, within one update window, deactivations outnumber activations.
		/// </summary>
		public void PopupLogicDeactivated()
		{
			logicsToBeDeactivated++;

			if (logicsToBeDeactivated > logicsToBeActivated)
			{
				CDralaviaDebug.LogError("More Popup Logics were deactivated than activated!");
			}
		}

		protected override void OnAddManager()
		{
			dm = this;

			base.OnAddManager();
		}
		
		protected override void OnRemoveManager()
		{
			dm = null;

			base.OnRemoveManager();
		}

		protected override void OnUpdateManager (float aTimeElapsed)
		{
			base.OnUpdateManager (aTimeElapsed);

			// first subtract the deactivated logics from the activated ones
			logicsToBeActivated -= logicsToBeDeactivated;
			logicsToBeDeactivated = 0;

			if(logicsToBeActivated < 0)
			{
				logicsToBeActivated = 0;
			}

			if (popupCooldown > 0)
			{
				popupCooldown--;
			}

			// Listen for other popups and wait for loading screen to finish
			bool loadingScreenEnabled = (CRLoadingScreen.currentInstance != null && CRLoadingScreen.currentInstance.enabled == true);
			if (Application.isLoadingLevel == false && loadingScreenEnabled == false && logicsToBeActivated == 0 && queuedLogic.Count > 0 && popupCooldown <= 0)
			{
				// Entries are taken first in, first out.
				LogicQueueEntry nextLogicEntry = queuedLogic[0];
				queuedLogic.RemoveAt(0);
				// set a minimal cooldown between two popup logics that get activated / dectivated right away.
				popupCooldown = 10;

                CLogicManager.Instance.AddLogic(nextLogicEntry.GetLogicType(), nextLogicEntry.GetParams(), true);
			}
		}
	}
}

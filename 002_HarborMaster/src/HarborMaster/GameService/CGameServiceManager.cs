/*
 * Collects the game's changed data into server updates, one request at a time, and manages the
 * session around them. Managers call the Sync* methods, which add data to one of fifteen
 * CSyncQueues and restart a count of quiet frames. OnUpdateManager runs each frame and sends one
 * update once three things hold: the sync interval has passed, five frames have gone by without a
 * new change, and at least one queue holds data. Each send opens a transaction on every queue; an
 * OK reply commits it, and any other reply aborts it so the data waits for the next send. ReInit
 * must run before SignIn, because every request goes through the service it picks; sign-in then
 * sets the intervals and marks the server's state as already synced.
 */
using System;
using SimpleJSON;
using HarborMaster.GameService;

namespace HarborMaster
{
	/// <summary>
	/// Hub over the game service chosen by CRGlobals.GAME_SERVICE_TYPE. The managers hand their
	/// changed data to the Sync* calls; the changes wait in one CSyncQueue per section and go out
	/// together as one "upd" request once the sync interval has passed and no change came in for a
	/// few frames. It also signs in, requests foreign harbors, keeps the session alive and flushes
	/// the queues on logout.
	/// </summary>
	public class CGameServiceManager : CDralaviaManagerBase
	{
		/// <summary>
		/// Frames without a new change before an update is sent, so that all changes of one action
		/// (e.g. a building and its KPI) go out in the same update.
		/// </summary>
		public const int MIN_FRAMES_WITHOUT_SYNC_QUEUE_CHANGE = 5;

		/// <summary>
		/// Set while this manager is registered and cleared on removal, so Instance is null outside
		/// that span.
		/// </summary>
		private static CGameServiceManager s_Instance;

		private IGameService m_Service;
		/// <summary>
		/// Syncs and keep-alives run only in PLAYING or VISITING; PREPARING_LOGGING_OUT switches
		/// the frame update to draining the queues instead.
		/// </summary>
		private EGameServiceState m_State = EGameServiceState.PRE_SIGN_IN;
		private bool m_UpdatingEnabled = false;

		/// <summary>
		/// Both intervals stay zero until a successful sign-in sets them, so before that the time
		/// checks in OnUpdateManager pass at once.
		/// </summary>
		private float m_SyncInterval;
		private float m_KeepAliveInterval;
		/// <summary>
		/// Seconds added only on frames where syncing is allowed; each timer is reset when its
		/// request is sent.
		/// </summary>
		private float m_TimeSinceLastSync;
		private float m_TimeSinceLastKeepAlive;
		/// <summary>
		/// Frames since the last Enqueue, compared against MIN_FRAMES_WITHOUT_SYNC_QUEUE_CHANGE.
		/// </summary>
		private int m_FramesSinceLastSyncQueueChange;

		/// <summary>
		/// Each field holds its request while it is in flight, else null; the callbacks clear them,
		/// and a non-null update or keep-alive request blocks sending another of that kind.
		/// </summary>
		private IGameServiceRequest m_SignInRequest;
		private IGameServiceRequest m_UpdateRequest;
		private IGameServiceRequest m_KeepAliveRequest;
		private IGameServiceRequest m_ForeignHarborRequest;

		/// <summary>
		/// One queue per section of game data, holding data until a sync transaction commits it.
		/// </summary>
		private CSyncQueue<CSerializedPlayer> m_PlayerQueue = new CSyncQueue<CSerializedPlayer>();
		private CSyncQueue<CSerializedHarbor> m_HarborQueue = new CSyncQueue<CSerializedHarbor>();
		private CSyncQueue<CSerializedPreferences> m_PreferencesQueue = new CSyncQueue<CSerializedPreferences>();
		private CSyncQueue<CSerializedStatisticsData> m_StatisticsQueue = new CSyncQueue<CSerializedStatisticsData>();
		private CSyncQueue<CSerializedStationary> m_StationaryQueue = new CSyncQueue<CSerializedStationary>();
		private CSyncQueue<CSerializedShip> m_ShipQueue = new CSyncQueue<CSerializedShip>();
		private CSyncQueue<CSerializedProducer> m_ProducerQueue = new CSyncQueue<CSerializedProducer>();
		private CSyncQueue<CSerializedQuest> m_QuestQueue = new CSyncQueue<CSerializedQuest>();
		private CSyncQueue<CSerializedInventoryEntry> m_InventoryQueue = new CSyncQueue<CSerializedInventoryEntry>();
		private CSyncQueue<CSerializedWorldLocationProgress> m_WorldLocationQueue = new CSyncQueue<CSerializedWorldLocationProgress>();
		private CSyncQueue<CSerializedGarageEntity> m_GarageQueue = new CSyncQueue<CSerializedGarageEntity>();
		private CSyncQueue<CSerializedAchievement> m_AchievementQueue = new CSyncQueue<CSerializedAchievement>();
		private CSyncQueue<CSerializedKPI> m_KPIQueue = new CSyncQueue<CSerializedKPI>();
		private CSyncQueue<CSerializedShipTransferMessage> m_ShipTransferQueue = new CSyncQueue<CSerializedShipTransferMessage>();
		private CSyncQueue<CSerializedHelpAction> m_HelpActionQueue = new CSyncQueue<CSerializedHelpAction>();

		//-----------------------------------------------------------------------------------------
		// Delegates

		public CDralaviaGenericDelegate<Action<CAsyncResponse>> delegateSignInResponse = new CDralaviaGenericDelegate<Action<CAsyncResponse>>();
		/// <summary>
		/// Foreign harbor results go to exactly one of these two: the data on success, the error
		/// code otherwise.
		/// </summary>
		public CDralaviaGenericDelegate<Action<CForeignHarborData>> delegateForeignHarborResponseReceived = new CDralaviaGenericDelegate<Action<CForeignHarborData>>();
		public CDralaviaGenericDelegate<Action<int>> delegateForeignHarborResponseError = new CDralaviaGenericDelegate<Action<int>>();
		public CDralaviaGenericDelegate<Action> delegateLogoutComplete = new CDralaviaGenericDelegate<Action>();

		//-----------------------------------------------------------------------------------------
		// Properties

		public static CGameServiceManager Instance
		{
			get { return s_Instance; }
		}

		public EGameServiceState state
		{
			get { return m_State; }
			set { m_State = value; }
		}

		/// <summary>
		/// Off while no own harbor is loaded or another request must not be disturbed; the changes
		/// keep being queued and are sent once it is on again.
		/// </summary>
		public bool updatingEnabled
		{
			get { return m_UpdatingEnabled; }
			set { m_UpdatingEnabled = value; }
		}

		//-----------------------------------------------------------------------------------------
		// CDralaviaManagerBase

		protected override void OnAddManager()
		{
			base.OnAddManager();
			s_Instance = this;
		}

		protected override void OnRemoveManager()
		{
			base.OnRemoveManager();
			s_Instance = null;
		}

		protected override void OnUpdateManager(float _timeElapsed)
		{
			base.OnUpdateManager(_timeElapsed);

			if (m_Service != null)
			{
				m_Service.Update(_timeElapsed);
			}

			// Counted every frame, even while syncing is off, so changes queued during a pause
			// already count as settled once it ends.
			m_FramesSinceLastSyncQueueChange++;

			// Draining for logout ignores updatingEnabled, the sync interval and the quiet-frame
			// count.
			if (m_State == EGameServiceState.PREPARING_LOGGING_OUT)
			{
				UpdateLogout();
				return;
			}

			if (!m_UpdatingEnabled || (m_State != EGameServiceState.PLAYING && m_State != EGameServiceState.VISITING))
			{
				return;
			}

			// Time adds up only while syncing is allowed, so a paused period does not count toward
			// either interval.
			m_TimeSinceLastSync += _timeElapsed;
			m_TimeSinceLastKeepAlive += _timeElapsed;

			// Example: with a 10 s interval, 12 s since the last sync and the last Enqueue three
			// frames ago, nothing is sent; two frames later the count reaches 5, and the update
			// goes out if any queue holds data. While an earlier update still waits for its reply,
			// new changes keep waiting.
			if (m_UpdateRequest == null && m_TimeSinceLastSync >= m_SyncInterval
				&& m_FramesSinceLastSyncQueueChange >= MIN_FRAMES_WITHOUT_SYNC_QUEUE_CHANGE && !IsSyncQueueEmpty())
			{
				SendUpdate();
			}

			// Keep-alive runs on its own timer, whether or not there is anything to sync.
			if (m_KeepAliveRequest == null && m_TimeSinceLastKeepAlive >= m_KeepAliveInterval)
			{
				SendKeepAlive();
			}
		}

		//-----------------------------------------------------------------------------------------
		// Sign in, reset, modes

		/// <summary>
		/// Picks the service named by CRGlobals.GAME_SERVICE_TYPE and lets it read its settings
		/// (the HTTP service its URL, the local one its database).
		/// </summary>
		public void ReInit()
		{
			// Parsing ignores case and throws if the setting names no EGameServiceType value;
			// every type other than LOCAL selects the HTTP service.
			EGameServiceType type = (EGameServiceType)Enum.Parse(typeof(EGameServiceType), CRGlobals.GAME_SERVICE_TYPE, true);
			if (type == EGameServiceType.LOCAL)
			{
				m_Service = new CLocalGameService();
			}
			else
			{
				m_Service = new CHTTPGameService();
			}
			m_Service.ReInit();
		}

		public void SignIn()
		{
			// After a successful reply the state stays SIGNING_IN, so SetPlayingModeEnabled and
			// updatingEnabled must be set before any sync or keep-alive is sent.
			m_State = EGameServiceState.SIGNING_IN;
			m_SignInRequest = m_Service.CreateRequest();
			m_SignInRequest.AddCallback(OnSignInResponse);
			m_SignInRequest.SignIn();
		}

		private void OnSignInResponse(CAsyncResponse _response)
		{
			m_SignInRequest = null;

			CSignInResponse signInResponse = _response as CSignInResponse;
			if (signInResponse != null)
			{
				CSignInData data = signInResponse.data;
				// Both timers restart, so the first update and the first keep-alive wait a full
				// interval from sign-in.
				m_SyncInterval = data.syncInterval;
				m_KeepAliveInterval = data.keepAliveInterval;
				m_TimeSinceLastSync = 0f;
				m_TimeSinceLastKeepAlive = 0f;
				// What the server sent is the state later changes are diffed against.
				AddAsAlreadySynced(data.game);
			}
			else
			{
				// A failed sign-in goes back to the start state; the delegate gets the response in
				// both cases.
				m_State = EGameServiceState.PRE_SIGN_IN;
			}

			if (delegateSignInResponse.Valid)
			{
				delegateSignInResponse.Invoke(_response);
			}
		}

		/// <summary>
		/// Drops everything queued and any request under way, for a new login.
		/// </summary>
		public void ClearAndReset()
		{
			// The requests in flight are destroyed and their references dropped, so no stale
			// request blocks new sends after the next sign-in.
			DestroyRequest(m_SignInRequest);
			DestroyRequest(m_UpdateRequest);
			DestroyRequest(m_KeepAliveRequest);
			DestroyRequest(m_ForeignHarborRequest);
			m_SignInRequest = null;
			m_UpdateRequest = null;
			m_KeepAliveRequest = null;
			m_ForeignHarborRequest = null;

			m_PlayerQueue.Clear();
			m_HarborQueue.Clear();
			m_PreferencesQueue.Clear();
			m_StatisticsQueue.Clear();
			m_StationaryQueue.Clear();
			m_ShipQueue.Clear();
			m_ProducerQueue.Clear();
			m_QuestQueue.Clear();
			m_InventoryQueue.Clear();
			m_WorldLocationQueue.Clear();
			m_GarageQueue.Clear();
			m_AchievementQueue.Clear();
			m_KPIQueue.Clear();
			m_ShipTransferQueue.Clear();
			m_HelpActionQueue.Clear();

			// This also turns syncing off; playing mode and updatingEnabled must be set again
			// after the next sign-in.
			m_State = EGameServiceState.PRE_SIGN_IN;
			m_UpdatingEnabled = false;
			m_TimeSinceLastSync = 0f;
			m_TimeSinceLastKeepAlive = 0f;
			m_FramesSinceLastSyncQueueChange = 0;
		}

		public void SetPlayingModeEnabled()
		{
			m_State = EGameServiceState.PLAYING;
		}

		/// <summary>
		/// While visiting, the loaded entities, producers and harbor belong to the other player, so
		/// their syncs are dropped; player data, quests, KPIs etc. stay the own ones.
		/// </summary>
		public void SetVisitModeEnabled(bool _enabled)
		{
			m_State = _enabled ? EGameServiceState.VISITING : EGameServiceState.PLAYING;
		}

		public void ResetFramesSinceLastSyncQueueChange()
		{
			// Lets a caller hold back the next update for another five frames without queuing
			// anything.
			m_FramesSinceLastSyncQueueChange = 0;
		}

		//-----------------------------------------------------------------------------------------
		// Foreign harbor

		public void RequestForeignHarbor(string _playerId)
		{
			// The request body is a JSON object carrying the player id under "id".
			JSONNode data = new JSONClass();
			data["id"] = _playerId;
			m_ForeignHarborRequest = m_Service.CreateRequest();
			m_ForeignHarborRequest.AddCallback(OnForeignHarborResponse);
			m_ForeignHarborRequest.RequestForeignHarbor(data);
		}

		private void OnForeignHarborResponse(CAsyncResponse _response)
		{
			m_ForeignHarborRequest = null;

			CForeignHarborResponse foreignHarborResponse = _response as CForeignHarborResponse;
			if (foreignHarborResponse != null)
			{
				if (delegateForeignHarborResponseReceived.Valid)
				{
					delegateForeignHarborResponseReceived.Invoke(foreignHarborResponse.data);
				}
			}
			else
			{
				// Any reply other than CForeignHarborResponse is converted to an error and
				// reported by its code.
				CErrorResponse errorResponse = CGameServiceHelper.ConvertToErrorResponse(_response);
				CDralaviaDebug.LogWarning("CGameServiceManager: foreign harbor request failed: " + errorResponse);
				if (delegateForeignHarborResponseError.Valid)
				{
					delegateForeignHarborResponseError.Invoke(errorResponse.errorCode);
				}
			}
		}

		//-----------------------------------------------------------------------------------------
		// Logout

		/// <summary>
		/// Sends what is still queued, then fires delegateLogoutComplete.
		/// </summary>
		public void BeginLogout()
		{
			// Before sign-in, or while disabled, there is nothing to flush, so logout completes at
			// once; every other state, SIGNING_IN included, drains the queues first.
			if (m_State == EGameServiceState.DISABLED || m_State == EGameServiceState.PRE_SIGN_IN)
			{
				CompleteLogout();
				return;
			}
			m_State = EGameServiceState.PREPARING_LOGGING_OUT;
		}

		private void UpdateLogout()
		{
			// An update in flight finishes first; its reply either commits, or on error completes
			// the logout itself.
			if (m_UpdateRequest != null)
			{
				return;
			}
			// Sends whatever is queued, one update per reply, until every queue is empty.
			if (IsSyncQueueEmpty())
			{
				CompleteLogout();
			}
			else
			{
				SendUpdate();
			}
		}

		private void CompleteLogout()
		{
			// LOGGING_OUT is neither PLAYING nor VISITING, so no sync or keep-alive follows.
			m_State = EGameServiceState.LOGGING_OUT;
			if (delegateLogoutComplete.Valid)
			{
				delegateLogoutComplete.Invoke();
			}
		}

		//-----------------------------------------------------------------------------------------
		// Sync calls

		public void SyncPlayerData(CSerializedPlayer _data) { Enqueue(m_PlayerQueue, _data); }
		public void SyncPreferencesData(CSerializedPreferences _data) { Enqueue(m_PreferencesQueue, _data); }
		public void SyncStatisticsData(CSerializedStatisticsData _data) { Enqueue(m_StatisticsQueue, _data); }
		public void SyncQuest(CSerializedQuest _data) { Enqueue(m_QuestQueue, _data); }
		public void SyncInventoryEntry(CSerializedInventoryEntry _data) { Enqueue(m_InventoryQueue, _data); }
		public void SyncWorldLocationProgress(CSerializedWorldLocationProgress _data) { Enqueue(m_WorldLocationQueue, _data); }
		public void SyncGarageEntity(CSerializedGarageEntity _data) { Enqueue(m_GarageQueue, _data); }
		public void SyncAchievement(CSerializedAchievement _data) { Enqueue(m_AchievementQueue, _data); }
		public void SyncKPI(CSerializedKPI _data) { Enqueue(m_KPIQueue, _data); }
		public void SyncShipTransferMessage(CSerializedShipTransferMessage _data) { Enqueue(m_ShipTransferQueue, _data); }
		public void SyncHelpAction(CSerializedHelpAction _data) { Enqueue(m_HelpActionQueue, _data); }

		/// <summary>
		/// These four check the state at the time of the call, so data queued before visit mode
		/// stays queued and is still sent while visiting.
		/// </summary>
		public void SyncHarborData(CSerializedHarbor _data)
		{
			if (m_State != EGameServiceState.VISITING) Enqueue(m_HarborQueue, _data);
		}

		public void SyncStationary(CSerializedStationary _data)
		{
			if (m_State != EGameServiceState.VISITING) Enqueue(m_StationaryQueue, _data);
		}

		public void SyncShip(CSerializedShip _data)
		{
			if (m_State != EGameServiceState.VISITING) Enqueue(m_ShipQueue, _data);
		}

		public void SyncProducer(CSerializedProducer _data)
		{
			if (m_State != EGameServiceState.VISITING) Enqueue(m_ProducerQueue, _data);
		}

		private void Enqueue<T>(CSyncQueue<T> _queue, T _data) where T : class, ISerializable, new()
		{
			// Every Sync* call passes through here, so any change restarts the quiet-frame count.
			_queue.Enqueue(_data);
			m_FramesSinceLastSyncQueueChange = 0;
		}

		//-----------------------------------------------------------------------------------------
		// Update request

		private bool IsSyncQueueEmpty()
		{
			// True only when all fifteen queues are empty; a single pending change keeps logout
			// draining.
			return m_PlayerQueue.IsEmpty() && m_HarborQueue.IsEmpty() && m_PreferencesQueue.IsEmpty()
				&& m_StatisticsQueue.IsEmpty() && m_StationaryQueue.IsEmpty() && m_ShipQueue.IsEmpty()
				&& m_ProducerQueue.IsEmpty() && m_QuestQueue.IsEmpty() && m_InventoryQueue.IsEmpty()
				&& m_WorldLocationQueue.IsEmpty() && m_GarageQueue.IsEmpty() && m_AchievementQueue.IsEmpty()
				&& m_KPIQueue.IsEmpty() && m_ShipTransferQueue.IsEmpty() && m_HelpActionQueue.IsEmpty();
		}

		private void SendUpdate()
		{
			JSONNode data = new JSONClass();
			// Each section goes out under its own short key; a section with no changes is left out
			// of the body.
			AddSyncTransaction(data, "d", m_PlayerQueue);
			AddSyncTransaction(data, "h", m_HarborQueue);
			AddSyncTransaction(data, "x", m_PreferencesQueue);
			AddSyncTransaction(data, "st", m_StatisticsQueue);
			AddSyncTransaction(data, "b", m_StationaryQueue);
			AddSyncTransaction(data, "s", m_ShipQueue);
			AddSyncTransaction(data, "p", m_ProducerQueue);
			AddSyncTransaction(data, "q", m_QuestQueue);
			AddSyncTransaction(data, "i", m_InventoryQueue);
			AddSyncTransaction(data, "w", m_WorldLocationQueue);
			AddSyncTransaction(data, "g", m_GarageQueue);
			AddSyncTransaction(data, "a", m_AchievementQueue);
			AddSyncTransaction(data, "k", m_KPIQueue);
			AddSyncTransaction(data, "t", m_ShipTransferQueue);
			AddSyncTransaction(data, "v", m_HelpActionQueue);

			// Reset before the consistency check, so after a failed check the next attempt waits a
			// full interval if the game goes on.
			m_TimeSinceLastSync = 0f;

			try
			{
				// On GameDataConsistencyException the transactions are aborted, which returns the
				// data to the queues; the error is then logged and raised as fatal, and no request
				// is created.
				CGameServiceHelper.EnsureUpdateGameDataConsistency(data);
			}
			catch (GameDataConsistencyException e)
			{
				AbortSyncTransactions();
				CGameServiceHelper.HTTPLogError(e.ToString(), true);
				CGameServiceHelper.HandleErrorResponse(EGameServiceErrorLevel.FATAL, new CErrorResponse(CErrorResponse.ERR_GAME_DATA_CONSISTENCY, e.Message));
				return;
			}

			// Stored before sending, so OnUpdateManager and UpdateLogout see an update in flight
			// and wait for its reply.
			m_UpdateRequest = m_Service.CreateRequest();
			m_UpdateRequest.AddCallback(OnUpdateResponse);
			m_UpdateRequest.UpdateGameData(data);
		}

		private static void AddSyncTransaction<T>(JSONNode _data, string _key, CSyncQueue<T> _queue) where T : class, ISerializable, new()
		{
			// The transaction is opened even when it yields nothing, so every queue is in a
			// transaction that the reply then commits or aborts.
			JSONNode transaction = _queue.BeginSyncTransaction();
			if (transaction.Count > 0)
			{
				_data[_key] = transaction;
			}
		}

		private void OnUpdateResponse(CAsyncResponse _response)
		{
			m_UpdateRequest = null;

			// Only COkResponse counts as success; any other reply is treated as a failure.
			if (_response is COkResponse)
			{
				CommitSyncTransactions();
				return;
			}

			// The changes go back to waiting, so nothing is lost if the game goes on.
			AbortSyncTransactions();
			// A failed flush ends the logout at once instead of retrying; the error is raised as
			// fatal afterwards.
			if (m_State == EGameServiceState.PREPARING_LOGGING_OUT)
			{
				CompleteLogout();
			}
			CGameServiceHelper.HandleErrorResponse(EGameServiceErrorLevel.FATAL, _response);
		}

		private void CommitSyncTransactions()
		{
			// These calls walk the same fifteen queues as SendUpdate and AbortSyncTransactions, so
			// a queue added in one place must be added in all three.
			m_PlayerQueue.CommitSyncTransaction();
			m_HarborQueue.CommitSyncTransaction();
			m_PreferencesQueue.CommitSyncTransaction();
			m_StatisticsQueue.CommitSyncTransaction();
			m_StationaryQueue.CommitSyncTransaction();
			m_ShipQueue.CommitSyncTransaction();
			m_ProducerQueue.CommitSyncTransaction();
			m_QuestQueue.CommitSyncTransaction();
			m_InventoryQueue.CommitSyncTransaction();
			m_WorldLocationQueue.CommitSyncTransaction();
			m_GarageQueue.CommitSyncTransaction();
			m_AchievementQueue.CommitSyncTransaction();
			m_KPIQueue.CommitSyncTransaction();
			m_ShipTransferQueue.CommitSyncTransaction();
			m_HelpActionQueue.CommitSyncTransaction();
		}

		private void AbortSyncTransactions()
		{
			m_PlayerQueue.AbortSyncTransaction();
			m_HarborQueue.AbortSyncTransaction();
			m_PreferencesQueue.AbortSyncTransaction();
			m_StatisticsQueue.AbortSyncTransaction();
			m_StationaryQueue.AbortSyncTransaction();
			m_ShipQueue.AbortSyncTransaction();
			m_ProducerQueue.AbortSyncTransaction();
			m_QuestQueue.AbortSyncTransaction();
			m_InventoryQueue.AbortSyncTransaction();
			m_WorldLocationQueue.AbortSyncTransaction();
			m_GarageQueue.AbortSyncTransaction();
			m_AchievementQueue.AbortSyncTransaction();
			m_KPIQueue.AbortSyncTransaction();
			m_ShipTransferQueue.AbortSyncTransaction();
			m_HelpActionQueue.AbortSyncTransaction();
		}

		private void AddAsAlreadySynced(CSerializedGame _game)
		{
			// Seeds twelve sections from the sign-in data; the KPI, ship transfer and help action
			// queues start with nothing marked as synced.
			m_PlayerQueue.AddAsAlreadySynced(_game.player);
			m_HarborQueue.AddAsAlreadySynced(_game.harbor);
			m_PreferencesQueue.AddAsAlreadySynced(_game.preferences);
			m_StatisticsQueue.AddAsAlreadySynced(_game.statistics);
			AddAsAlreadySynced(m_StationaryQueue, _game.stationaries);
			AddAsAlreadySynced(m_ShipQueue, _game.ships);
			AddAsAlreadySynced(m_ProducerQueue, _game.producers);
			AddAsAlreadySynced(m_QuestQueue, _game.quests);
			AddAsAlreadySynced(m_InventoryQueue, _game.inventory);
			AddAsAlreadySynced(m_WorldLocationQueue, _game.worldLocationProgress);
			AddAsAlreadySynced(m_GarageQueue, _game.garage);
			AddAsAlreadySynced(m_AchievementQueue, _game.achievements);
		}

		private static void AddAsAlreadySynced<T>(CSyncQueue<T> _queue, CSerializedEntityList<T> _list) where T : class, ISerializable, new()
		{
			// Each list entry is marked as synced one by one; an empty list marks nothing.
			for (int i = 0; i < _list.Count; i++)
			{
				_queue.AddAsAlreadySynced(_list[i]);
			}
		}

		//-----------------------------------------------------------------------------------------
		// Keep alive

		private void SendKeepAlive()
		{
			// The timer is reset on send, not on reply, so the interval counts from the request.
			m_TimeSinceLastKeepAlive = 0f;
			m_KeepAliveRequest = m_Service.CreateRequest();
			m_KeepAliveRequest.AddCallback(OnKeepAliveResponse);
			m_KeepAliveRequest.KeepAlive();
		}

		private void OnKeepAliveResponse(CAsyncResponse _response)
		{
			m_KeepAliveRequest = null;

			// Error replies are raised as recoverable, unlike update failures; the loop below then
			// finds no keep-alive data and does nothing.
			if (_response is CErrorResponse)
			{
				CGameServiceHelper.HandleErrorResponse(EGameServiceErrorLevel.RECOVERABLE, _response);
			}

			CKeepAliveResponse keepAliveResponse = _response as CKeepAliveResponse;
			// Ship transfer messages that come with a keep-alive are handed on in the order they
			// were received.
			for (int i = 0; keepAliveResponse != null && i < keepAliveResponse.data.shipTransferMessages.Count; i++)
			{
				CEntityManager.Instance.HandleShipTransferMessage(keepAliveResponse.data.shipTransferMessages[i]);
			}
		}

		private static void DestroyRequest(IGameServiceRequest _request)
		{
			// Accepts null, since a request field is null whenever no request of that kind is in
			// flight.
			if (_request != null)
			{
				_request.Destroy();
			}
		}
	}
}

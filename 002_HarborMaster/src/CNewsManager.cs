/*
 * Keeps news items by id, fetches them from the server and persists their last-seen times in
 * PlayerPrefs. GetPlayerNews requests news, and HandleNews merges each received entry into
 * m_dNews. On first creation, m_dNews is filled with the stored last-seen entries, so incoming
 * news updates those objects instead of replacing them. Activate queues one dialog per item whose
 * IsValid holds. Closing such a dialog stamps the item and calls SaveLocalData, which stores id
 * and timestamp pairs for the items that are not currently valid.
 */
using System;
using System.Collections.Generic;
using System.IO;
using HarborMaster;

internal sealed class CNewsManager : CSerializableManagerBase
{
	private const string NEWS_PLAYERPREF = "NEWS";

	/// <summary>
	/// Set by OnAddManager and cleared by OnRemoveManager; CNews checks it for null before saving.
	/// </summary>
	private static CNewsManager s_Instance;

	private bool m_Active;
	/// <summary>
	/// Only the latest callback is kept; a second GetPlayerNews before the reply replaces the
	/// first.
	/// </summary>
	private Action<CAsyncResponse> _callback;
	private Dictionary<int, CNews> m_dNews;

	// this is how an external client can get the instance of the manager
	public static CNewsManager GetInstance() { return s_Instance; }

	protected override void OnAddManager()
	{
		base.OnAddManager();
		s_Instance = this;
	}

	internal void GetPlayerNews(Action<CAsyncResponse> callback)
	{
		_callback = callback;
		CAlvarioInteractionManager.Instance.RequestNews(HandleNews);
	}

	private void HandleNews(SimpleJSON.JSONNode news)
	{
		if(news != null) {
			foreach (SimpleJSON.JSONNode newsItem in news as SimpleJSON.JSONArray)
			{
				AddNews(newsItem);
			}
		}

		if(_callback != null) {
			// The callback gets an ok response whenever a node arrived, even an empty one, and an
			// error response with code -1 only for null.
			_callback(news != null ? (CAsyncResponse)new COkResponse() : new CErrorResponse(-1, "Could not receive news"));
		}
	}

	private void AddNews(SimpleJSON.JSONNode _news)
	{
		CDralaviaDebug.LogWarning("Adding news: " + _news.ToString());
		int nId = _news["_id"].AsInt;

		// Created lazily, and stored timestamps are loaded before the first insert. The lookup
		// below then finds remembered items, which keep their last-seen time while SetJSONData
		// fills in the server fields.
		if (m_dNews == null)
		{
			m_dNews = new Dictionary<int, CNews>(16);
			LoadPlayerPrefsLastSeenTimes();
		}

		// search for news
		CNews vNews = null;
		if(m_dNews.TryGetValue(nId, out vNews))
		{
			vNews.SetJSONData(_news);
		}
		else {
			CNews vRealNews = new CNews(nId, _news);
			m_dNews.Add(nId, vRealNews);
		}
	}

	protected override void OnRemoveManager()
	{
		base.OnRemoveManager();
		s_Instance = null;
	}

	protected override void OnUpdateManager(float _fTimeStamp)
	{
		base.OnUpdateManager(_fTimeStamp);
	}

	/// <summary>
	/// Collects the items IsValid rejects (expired ones, or ones seen too recently for their
	/// frequency); returns null rather than an empty list when there are none.
	/// </summary>
	List<CNews> GetLocalOnceNews()
	{
		CNews vNews = null;
		List<CNews> sOnceNews = null;
		if(m_dNews != null)
		{
			foreach (var vPair in m_dNews)
			{
				vNews = vPair.Value;

				if (vNews == null)
				{
					continue;
				}

				if (vNews.IsValid() == false)
				{
					if(sOnceNews == null) {
						sOnceNews = new List<CNews>();
					}
					sOnceNews.Add(vNews);
				}
			}
		}

	    return sOnceNews;
	}

	internal void SaveLocalData() {
		List <CNews> sOnceNews = GetLocalOnceNews();
		// With nothing to store, PlayerPrefs keeps whatever value was saved before.
		if(sOnceNews == null) {
			return;
		}
		// Layout: an int count, then an int id and an int timestamp per item. Example: two items
		// give five ints in total, base64-encoded under the NEWS key.
		MemoryStream writeStream = new MemoryStream(1024);
		CUtils.WriteToStream(writeStream, sOnceNews.Count);
		for (int i = 0; i < sOnceNews.Count; i++)
		{
			CUtils.WriteToStream(writeStream, sOnceNews[i].GetId());
			CUtils.WriteToStream(writeStream, sOnceNews[i].GetLastSeenTimeStamp());
		}

		var byStream = writeStream.ToArray();
		var base64 = DralaviaConvert.ToBase64String(byStream);
		UnityEngine.PlayerPrefs.SetString (NEWS_PLAYERPREF, base64);
	}

	void LoadPlayerPrefsLastSeenTimes()
	{
		if (UnityEngine.PlayerPrefs.HasKey(NEWS_PLAYERPREF))
		{
			var base64 = UnityEngine.PlayerPrefs.GetString(NEWS_PLAYERPREF);
			var read = DralaviaConvert.FromBase64String(base64);
			MemoryStream readStream = new MemoryStream(read);
			var newsCount = CUtils.ReadFromStreamInt(readStream);
			for (int i = 0; i < newsCount; i++) {
				var newsId = CUtils.ReadFromStreamInt(readStream);
				var lastSeenTime = CUtils.ReadFromStreamInt(readStream);
				// Ids in the stored data must be unique, since Dictionary.Add throws on a repeated
				// key.
				m_dNews.Add(newsId, new CNews(newsId, lastSeenTime));
			}
		}
	}

	internal void CreateNewsDialogs()
	{
		// Uses whatever m_dNews holds at call time; if no news has arrived yet, nothing is queued.
		var vNewsList = GetNewNewsList();
		if (vNewsList != null)
		{
			for (int i = 0; i < vNewsList.Count; i++)
			{
				CNewsLogicParams vLogicParams = new CNewsLogicParams("NewsDialog", vNewsList[i]);
				// Each valid item gets its own dialog logic, queued separately.
				CLogicQueueManager.Instance.QueueLogic<CGuiLogicNews>(vLogicParams);
			}
		}
	}

	// returns news which where not seen in the last period
	private List<CNews> GetNewNewsList()
	{
		List<CNews> sNewsList = null;
		if(m_dNews != null)
		{
			foreach (var vPair in m_dNews)
			{
				CNews vNews = vPair.Value;

				if (vNews == null)
				{
					continue;
				}

				if (vNews.IsValid())
				{
					if(sNewsList == null) {
						sNewsList = new List<CNews>();
					}
					sNewsList.Add(vNews);
				}
			}
		}
		return sNewsList;
	}

	internal void Activate()
	{
		m_Active = true;
		CDralaviaDebug.Log("CNewsManager activated");
		CreateNewsDialogs ();
	}
}

using System;
using SimpleJSON;

/// <summary>
/// A single news item: its display window, text, picture and repeat frequency, plus the last time
/// the player saw it.
/// </summary>
internal sealed class CNews:CAsyncTextureHolder
{
	private JSONNode m_JsonData;
	private int m_Start;
	private int m_End;

	public string Message;
	public string NewsTitle;

	private ENewsFrequency m_eFrequency;

	/// <summary>
	/// Int32.MinValue marks "never set"; IsValid treats a last-seen time of MinValue as never seen.
	/// </summary>
	private int m_Id = Int32.MinValue;
	private int m_LastSeenTimestamp = Int32.MinValue;

	internal CNews(int _id)
	{
		m_Id = _id;
	}

	// from local storage
	internal CNews(int _id, int _lastSeenTimeStamp) : this(_id)
	{
		this.m_LastSeenTimestamp = _lastSeenTimeStamp;
	}

	// from network
	internal CNews(int _id, JSONNode _jsonNode) : this(_id)
	{
		SetJSONData(_jsonNode);
	}

	public int GetId()
	{
		return this.m_Id;
	}

	public int GetLastSeenTimeStamp()
	{
		return this.m_LastSeenTimestamp;
	}

	internal void SetJSONData(JSONNode _jsonData)
	{
		// Begin and end are in seconds since the Unix epoch, which is the same scale GetTime uses.
		m_Start = _jsonData["begin"]["sec"].AsInt;
		m_End = _jsonData["end"]["sec"].AsInt;
		m_PictureUrl = _jsonData["imagelink"];
		NewsTitle = _jsonData["topic"];
		Message = _jsonData["message"];

		var frequencyString = (string)_jsonData["frequency"];
		m_eFrequency = EnumExtensions.CEnumExtensions.ToEnum<ENewsFrequency>(frequencyString);
	}

	private int GetTime()
	{
		TimeSpan t = DateTime.UtcNow - new DateTime(1970, 1, 1);
		// Seconds since 1970 in UTC, cut down to an int.
		int secondsSinceEpoch = (int)t.TotalSeconds;
		return secondsSinceEpoch;
	}

	internal void UpdateLastSeenTimeStamp()
	{
		m_LastSeenTimestamp = GetTime();
		if (CNewsManager.GetInstance() != null)
		{
			// save stuff
			CNewsManager.GetInstance().SaveLocalData();
		}
	}

	/// <summary>
	/// True when the item has not ended and was either never seen or was last seen longer ago than
	/// its frequency allows. An item of frequency Once is shown only once.
	/// </summary>
	internal bool IsValid()
	{
		var time = GetTime();

		// over and done with
		if (m_End < time)
		{
			return false;
		}

		// first time
		if (m_LastSeenTimestamp == Int32.MinValue)
		{
			return true;
		}

		// check whether we are within the time window of display
		switch (m_eFrequency)
		{
		case ENewsFrequency.Once:
			break;
		case ENewsFrequency.Hourly:
			// needs to be older than 1 hour back from now
			if (m_LastSeenTimestamp < time - 60 * 60)
			{
				return true;
			}
			break;
		case ENewsFrequency.Daily:
			// needs to be older than 1 day back from now
			if (m_LastSeenTimestamp < time - 60 * 60 * 24)
			{
				return true;
			}
			break;
		case ENewsFrequency.Weekly:
			// needs to be older than 1 week back from now
			if (m_LastSeenTimestamp < time - 60 * 60 * 24 * 7)
			{
				return true;
			}
			break;
		};

		return false;
	}
}

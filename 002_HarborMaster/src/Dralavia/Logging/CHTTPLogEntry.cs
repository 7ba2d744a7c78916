/*
 * Holds one log record: a random guid, a timestamp and a JSON object of string values. An MD5 of
 * that object is used to spot duplicates, and Serialize wraps the record under _id, t and d.
 */
using System;
using SimpleJSON;
using HarborMaster;

namespace Dralavia.Logging
{
	public class CHTTPLogEntry
	{
		public Guid guid = Guid.NewGuid();
		public int timestamp = 0;
		public string logDataHash;
		public JSONNode logData = new JSONClass();

		public CHTTPLogEntry()
		{

		}

		public void AddLogData(string _key, string _value)
		{
			// A null value is stored as the text "null" rather than omitted.
			this.logData[_key] = _value == null ? "null" : _value;
		}

		public void CalculateHash()
		{
			this.logDataHash = CMiscUtils.MD5(this.logData.ToString());
		}

		// JSON-Serialization
		public JSONNode Serialize()
		{
			JSONNode json = new JSONClass();
			
			// ID für MongoDB
			json ["_id"] = guid.ToString();
			
			// Timestamp in seconds
			json ["t"].AsInt = timestamp; 
			
			json["d"] = logData;
			
			return json;
		}
	}
}

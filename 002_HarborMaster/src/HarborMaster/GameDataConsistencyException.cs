namespace HarborMaster
{
	using System;
	using SimpleJSON;

	/// <summary>
	/// Game data to be sent does not agree with itself; GameData holds the offending game JSON.
	/// </summary>
	public class GameDataConsistencyException : Exception
	{
		public JSONNode GameData { get; private set; }

		public GameDataConsistencyException(string _message, JSONNode _data) : base(_message)
		{
			GameData = _data;
		}
	}
}

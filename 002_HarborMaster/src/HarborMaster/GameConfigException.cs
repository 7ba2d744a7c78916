namespace HarborMaster
{
	using System;

	/// <summary>
	/// Static game data (the XML and JSON configuration) is missing or invalid.
	/// </summary>
	public class GameConfigException : Exception
	{
		public GameConfigException(string _message) : base(_message) {}

		public GameConfigException(string _message, Exception _innerException) : base(_message, _innerException) {}
	}
}

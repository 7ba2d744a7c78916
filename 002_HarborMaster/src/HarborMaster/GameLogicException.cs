namespace HarborMaster
{
	using System;

	/// <summary>
	/// The game reached a state its rules do not allow.
	/// </summary>
	public class GameLogicException : Exception
	{
		public GameLogicException(string _message) : base(_message) {}
	}
}

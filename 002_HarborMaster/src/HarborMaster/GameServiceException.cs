namespace HarborMaster
{
	using System;

	/// <summary>
	/// A reply of the game service does not have the form the game expects.
	/// </summary>
	public class GameServiceException : Exception
	{
		public GameServiceException(string _message) : base(_message) {}
	}
}

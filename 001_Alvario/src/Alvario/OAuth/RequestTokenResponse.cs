namespace Alvario.OAuth
{
	/// <summary>
	/// The answer of an OAuth request-token request, handed to a RequestTokenCallback.
	/// </summary>
	public class RequestTokenResponse
	{
	}
}

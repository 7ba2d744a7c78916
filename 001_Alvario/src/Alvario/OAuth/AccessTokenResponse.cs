namespace Alvario.OAuth
{
	/// <summary>
	/// The answer of an OAuth access-token request, handed to an AccessTokenCallback.
	/// </summary>
	public class AccessTokenResponse
	{
	}
}

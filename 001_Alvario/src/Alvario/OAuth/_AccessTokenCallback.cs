/*
 * Declares a callback taking a success flag, an AccessTokenResponse, and an ExternalCallback
 * passed alongside.
 */
namespace Alvario.OAuth
{
	public delegate void AccessTokenCallback(bool success, AccessTokenResponse response, ExternalCallback externalCallback);
}

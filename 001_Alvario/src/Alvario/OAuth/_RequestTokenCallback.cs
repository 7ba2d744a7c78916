/*
 * Declares a callback taking a success flag, a RequestTokenResponse, and an ExternalCallback
 * passed alongside.
 */
namespace Alvario.OAuth
{
	public delegate void RequestTokenCallback(bool success, RequestTokenResponse response, ExternalCallback externalCallback);
}

/*
 * Declares a callback taking a success flag, a verifier string, and an ExternalCallback passed
 * alongside.
 */
namespace Alvario.OAuth
{
	public delegate void AuthorizationCallback(bool success, string verifier, ExternalCallback externalCallback);
}

/*
 * Declares a callback taking a success flag, a string result, and an ExternalCallback passed
 * alongside.
 */
namespace Alvario.OAuth
{
	public delegate void SendCommandCallback(bool success, string result, ExternalCallback externalCallback);
}

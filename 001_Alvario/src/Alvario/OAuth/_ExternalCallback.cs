/*
 * Declares a callback taking a success flag and string result; the other OAuth callback delegates
 * each carry one.
 */
namespace Alvario.OAuth
{
	public delegate void ExternalCallback(bool success, string result);
}

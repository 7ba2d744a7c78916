/// <summary>
/// Thrown by CDralaviaDebug.Assert when its condition is false.
/// </summary>
public class AssertionFailedException : System.Exception
{
	public AssertionFailedException(string message) : base(message)
	{
	}
}

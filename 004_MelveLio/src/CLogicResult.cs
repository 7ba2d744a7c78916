/// <summary>
/// Base class of the results a logic hands to its parent through OnRemove and
/// OnChildLogicRemoved; dialogs derive their own result classes from it.
/// </summary>
public class CLogicResult
{
}

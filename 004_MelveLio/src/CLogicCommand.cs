/// <summary>
/// Bundles a CLogic, its CLogicParams and one ECommand value behind settable properties; the class
/// only holds these three values and runs no behavior.
/// </summary>
public class CLogicCommand
{
	public enum ECommand
	{
		ADD,
		ADD_EXCLUSIVE,
		REMOVE,
		REMOVE_SINGLE,
		REMOVE_ALL,
	};
	
	//----------
	
	CLogic					mLogic;
	CLogicParams			mParam;
	ECommand				mCommand;
	
	//----------
	
	public CLogicParams Param						{	get { return mParam; } set { mParam = value; } }
	public CLogic Logic								{	get { return mLogic; } set { mLogic = value; } }
	public ECommand Command							{	get { return mCommand; } set { mCommand = value; } }
}

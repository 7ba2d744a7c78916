/// <summary>
/// Carries the level that CFPLevelupDialog formats into its title.
/// </summary>
public class CFPLevelupDialogParams : CLogicParams {

	public CFPLevelupDialogParams(int _level){
		this.level = _level;
	}

	public int level;

}

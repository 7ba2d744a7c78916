/// <summary>
/// Priority of a scene effect group in CSceneManager's quality scaling.
/// </summary>
public enum ScenePrioLevel
{
	Low,
	Normal,
	High
}

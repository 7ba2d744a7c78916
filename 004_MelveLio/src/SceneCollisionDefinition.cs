/// <summary>
/// A foreground scenario entry of CSceneControl, set in the inspector.
/// </summary>
[System.Serializable]
public class SceneCollisionDefinition
{
}

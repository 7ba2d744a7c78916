using UnityEngine;

/// <summary>
/// One background layer of a scene, set in the inspector of CSceneControl.
/// </summary>
[System.Serializable]
public class SceneLayerDefinition
{
    public GameObject LayerObject;
}

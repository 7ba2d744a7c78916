using System.IO;
using UnityEngine;

/// <summary>
/// Contains the resource paths of the audio prefabs and random containers.
/// </summary>
public class CAudioManagerSettings : MonoBehaviour
{
  [SerializeField]
  private string m_PrefabPath;

  [SerializeField]
  private string m_RandomContainerPath;

  /// <summary>
  /// An empty string means the path has not been computed yet. Once it is cached, later changes to
  /// PrefabPath or RandomContainerPath are not reflected.
  /// </summary>
  private string m_RuntimePrefabPath = string.Empty;
  private string m_RuntimeContainerPath = string.Empty;

  #region GETTERS/SETTERS

  public string PrefabPath
  {
    get { return this.m_PrefabPath; }
    set { this.m_PrefabPath = value; }
  }
  public string RandomContainerPath
  {
    get { return this.m_RandomContainerPath; }
    set { this.m_RandomContainerPath = value; }
  }
  public string RuntimePrefabPath
  {
    get
    {
      if (m_RuntimePrefabPath == string.Empty)
      {
        m_RuntimePrefabPath = CreateRuntimePath(m_PrefabPath);
      }
      return m_RuntimePrefabPath;
    }
  }
  public string RuntimeRandomContainerPath
  {
    get
    {
      if (m_RuntimeContainerPath == string.Empty)
      {
        m_RuntimeContainerPath = CreateRuntimePath(m_RandomContainerPath);
      }
      return m_RuntimeContainerPath;
    }
  }
  #endregion


  /// <summary>
  /// Removes everything up to and including "Resources/" so the path can be used with Resources.Load.
  /// </summary>
  /// <param name="_RawPath">Path as set in the editor</param>
  /// <returns>Path relative to the Resources folder</returns>
  private string CreateRuntimePath(string _RawPath)
  {

    // We need to specify the correct relative path to
    // the Sound prefab here. Remember, the ResourcePath is before Resources!

    string ret;
    // Only the first "Resources/" counts. A path without it is used unchanged.
    int idx = _RawPath.IndexOf("Resources/");
    if(idx >=0)
    {
      // 10 is the length of "Resources/", so "Assets/Resources/Sounds/" becomes "Sounds/".
      ret = _RawPath.Remove(0, idx + 10);
    }
    else
    {
      ret = _RawPath;
    }


      return ret;
  }




}

/*
 * Base logic unit whose virtual hooks are overridden by subclasses. The constructor logs the logic
 * and records its type name with CLogicManager. OnParams stores the identifier. OnLoad starts an
 * asynchronous scene load when Scene is set. OnRemove hands back Result.
 */
using UnityEngine;

/// <summary>
/// This is the base-class for all Logics
/// Overwrite this to use Unity-Streaming
/// </summary>
public class CLogic
{
    #region path C#GameLogic

    #region Members
    private string m_sIdentifier;
    private string m_sScene;
    private CLogicResult m_Result;
    //PUBLIC MEMBERS

    public bool m_bStarted;

    public bool m_bScreenInit = true;

    public bool m_bDoStart = false;
    #endregion

    #region Constructor
    public CLogic() 
        : base()
    {
        CDralaviaDebug.Log(this.ToString(), CDralaviaLogType.CLogLogicManager);
        if(CLogicManager.Instance != null)
        {
            // Adds the type name string once per instance, so two instances of one class add two
            // equal entries.
            CLogicManager.Instance.LogicInstances.Add(this.GetType().ToString());
        }
    }
    #endregion

    #region Events
    public virtual void OnPostConstruct()
    {
    }
    public virtual void OnParams(CLogicParams _Params)
    {
        if (_Params != null)
        {
            m_sIdentifier = _Params.m_Identifier;
        }
    }
    public virtual void OnLoad()
    {
        if (m_sScene != null && m_sScene.Length > 0)
        {
            if (CLogicManager.Instance != null)
            {
                // With more than one logic running, the scene loads additively and keeps what is
                // loaded. Otherwise it replaces the current scene. Nothing loads when Scene is
                // null or empty, or when no manager exists.
                if (CLogicManager.Instance.NumLogics > 1)
                {
                    Application.LoadLevelAdditiveAsync(m_sScene);
                }
                else
                {
                    Application.LoadLevelAsync(m_sScene);
                }
            }
        }
    }
    public virtual void OnStart()
    {
    }
    public virtual void OnUpdate()
    {
    }
    public virtual void PostUpdate()
    {
    }
    public virtual void OnEnd()
    {
    }
    public virtual CLogicResult OnRemove()
    {
        // Null unless Result was assigned.
        return m_Result;
    }
    public virtual void OnChildLogicRemoved(CLogicResult _Result)
    {
    }
    #endregion

    #region Properties
    public CLogicResult Result
    {
        get { return m_Result; }
        set { m_Result = value; }
    }
    public string Scene
    {
        get { return m_sScene; }
        set { m_sScene = value; }
    }
    public string Identifier
    {
        get { return m_sIdentifier; }
        set { m_sIdentifier = value; }
    }
    #endregion

    #endregion path
}

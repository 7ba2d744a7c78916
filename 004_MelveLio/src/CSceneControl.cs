/*
 * Gathers per-level references: inspector-assigned layers, effects and intro animations, plus
 * cached lookups of scene objects by name. Start records each scene layer's starting position and
 * falls back to finding an intro Animation by name when none was assigned. It also holds the start
 * particle effect until PlayStartEffect is called, and registers this component with the scene
 * manager.
 */
using UnityEngine;

[AddComponentMenu("DRALAVIACore/SceneControl")]
public class CSceneControl : MonoBehaviour 
{
    public SceneLayerDefinition[] SceneLayers;   

    /// <summary>
    /// Start fills this with one entry per SceneLayers slot. Slots without a layer object keep
    /// Vector3.zero.
    /// </summary>
    private Vector3[] m_SceneLayerOriginalPositions;

    public GameObject[] HighPrioEffects;
    public GameObject[] NormalPrioEffects;
    public GameObject[] LowPrioEffects;

    public Animation[] IntroAnimations; 
    [HideInInspector]
    public GameObject FortressLeft;
    [HideInInspector]
    public GameObject FortressRight;
	public SceneCollisionDefinition[] ForegroundScenarios;
    public GameObject StartEffect;
    protected ParticleSystem StartParticleSystem;
	public GameObject ForegroundObject;

    public Vector3 MainLayerPosition = Vector3.zero;

    //store original background layer positions
    public Vector3[]
    SceneLayerOriginalPositions
    {
        get
        {
            return m_SceneLayerOriginalPositions;
        }
    }

    GameObject m_PlayerFortressPositions = null;
	public GameObject
    PlayerFortressPositions
    {
    	get
    	{
    		// Each lookup by name is cached on first use. Unity's null check on the cached object
    		// repeats the search when nothing was found or when the found object has been
    		// destroyed.
    		if (m_PlayerFortressPositions == null)
    		{
	    		m_PlayerFortressPositions = GameObject.Find ("PlayerPositions");
	    	}
    		return m_PlayerFortressPositions;
    	}
    }

    GameObject m_EnemyFortressPositions = null;
	public GameObject
    EnemyFortressPositions
    {
    	get
    	{
    		if (m_EnemyFortressPositions == null)
    		{
	    		m_EnemyFortressPositions = GameObject.Find ("EnemyPositions");
	    	}
    		return m_EnemyFortressPositions; 
    	}
    }

    GameObject m_LeftBottom = null;
	public GameObject
    LeftBottom
    {
    	get
    	{
    		if (m_LeftBottom == null)
    		{
	    		m_LeftBottom = GameObject.Find ("LeftBottom");
	    	}
    		return m_LeftBottom;
    	}
    }

    GameObject m_RightTop = null;
	public GameObject
    RightTop
    {
    	get
    	{
    		if (m_RightTop == null)
    		{
	    		m_RightTop = GameObject.Find ("RightTop");
	    	}
    		return m_RightTop; 
    	}
    }

    GameObject m_InteractiveObjects = null;
	public GameObject
    InteractiveObjects 
    {
    	get
    	{
    		if (m_InteractiveObjects == null)
    		{
	    		m_InteractiveObjects = GameObject.Find ("LevelDecoration");
	    	}
    		return m_InteractiveObjects;
    	}
    }

    GameObject m_CustomSceneLayers = null;
	public GameObject
    CustomSceneLayersObject 
    {
    	get
    	{
    		if (m_CustomSceneLayers == null)
    		{
    			m_CustomSceneLayers = GameObject.Find ("LevelSettings");
    		}
    		return m_CustomSceneLayers;
    	}
    }

    protected virtual void Start
    (
    )
    {
        if (SceneLayers != null)
        {
            m_SceneLayerOriginalPositions = new Vector3[SceneLayers.Length];
            for (int idx = 0; idx < SceneLayers.Length; ++idx)
            {
                if (SceneLayers[idx] != null && SceneLayers[idx].LayerObject != null)
                {
				    m_SceneLayerOriginalPositions[idx] = SceneLayers[idx].LayerObject.transform.position;
               
                }
            }
        }

        // Replacing null with an empty array lets the name-based fallback below handle both the
        // unassigned and the empty case.
        if (IntroAnimations == null)
        {
            IntroAnimations = new Animation[0];
        }

        if (IntroAnimations != null && IntroAnimations.Length == 0)
        {
        	// IntroAnimation is tried first, then LoadingIntro. Only an object that has an
        	// Animation component becomes the single intro animation.
        	GameObject pObject = GameObject.Find ("IntroAnimation");

            if (pObject == null)
		    {
			    pObject = GameObject.Find ("LoadingIntro");
		    }
		    
		    if (pObject != null)
		    {
		    	Animation aIntro = pObject.GetComponent<Animation> ();
		    	if (aIntro != null)
		    	{
		    		IntroAnimations = new Animation[1];
		    		IntroAnimations[0] = aIntro;
		    	}
		    }
		}

		if (StartEffect != null)
        {
            // The effect is stopped at once so it waits for PlayStartEffect. This needs a
            // ParticleSystem on StartEffect or on one of its children.
            StartParticleSystem = StartEffect.GetComponentInChildren<ParticleSystem>();
            StartParticleSystem.Stop();
        }
        // Registration comes last, after the layer positions and intro animations are set up.
        if (CSceneManager.Instance != null)
        {
            CSceneManager.Instance.SceneControl = this;
        }
    }

    public void
    PlayStartEffect
    (
    )
    {
        // This does nothing if Start found no StartEffect.
        if (StartParticleSystem != null)
        {
            StartParticleSystem.Play();
        }
    }
}

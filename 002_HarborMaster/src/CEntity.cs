using UnityEngine;
using System.Collections.Generic;
using HarborMaster;

/// <summary>
/// This is a highly abstract class that represents an active (or an inactive) item on the grid.
/// </summary>
public abstract class CEntity : CFactoryItem
{
    /// <summary>
    /// Set only at the end of OnInit(CTerrain). OnDeInit uses it to skip producer DeInit when Init
    /// never ran.
    /// </summary>
    private bool m_bEntityInitialized = false;

    protected CEntityDescriptionContainer m_DescriptionContainer;
	public CDralaviaGenericDelegate<System.Action<CEntity>> delegatePostInit;
	
    protected CVisual        m_Visual;
	protected CTerrain       m_Terrain;
    protected bool m_bPlacedOnGrid = false;
    public bool IsPlacedOnGrid
    {
        get { return m_bPlacedOnGrid; }
        set { m_bPlacedOnGrid = value; }
    }
    protected bool m_bDestroyed = false;
    public bool IsDestroyed
    {
        get { return m_bDestroyed; }
    }
    public bool isResidingOnForeignHarbor = false;

    public CEntityDescriptionContainer DescriptionContainer
    {
        get { return (m_DescriptionContainer); }
    }

    public int EntityId
    {
        get { return (m_DescriptionContainer.Id); }
    }

    protected List<CRProducerBase> m_Producers;
    public List<CRProducerBase> Producers
    {
        get { return (m_Producers); }
        set { m_Producers = value; }
    }
    protected Dictionary<int, CRProducerBase> m_ProducersByType;
    public CVisual Visual
    {
        get { return(m_Visual); }
    }
    public CTerrain Terrain
    {
        get { return (m_Terrain); }
    }
    public Transform VisualTransform
    {
        get { return m_Visual.transform; }
    }

    protected SGridPos m_GridPosition = SGridPos.Invalid;
    public virtual SGridPos GridPosition
    {
        get { return (m_GridPosition); }
        // The position is mirrored onto the visual when one exists.
        set { 
            m_GridPosition = value; 
            if (m_Visual != null)
            {
                m_Visual.GridPosition = value;
            }
        }
    }
    public CGrid Grid
    {
        // Null until OnInit supplies a terrain.
        get { return (m_Terrain != null ? m_Terrain.Grid : null); }
    }

    public virtual bool IsCurrentlySelectable() { return (true); }
    public virtual bool IsCurrentlyClickable() { return (true); }

    public void OnInit(CTerrain _Terrain)
    {
        // The terrain is stored first so the subclass OnInit and the visual can use it. Producers
        // are initialized last.
        m_Terrain = _Terrain;

        OnInit();
        if (m_Visual != null)
        {
            m_Visual.OnInit();
        }
        InitProducers();

        m_bEntityInitialized = true;
    }
    protected virtual void OnInit()
    {
    }
    public virtual void PostInit()
    {
		
		if(delegatePostInit != null
		   && delegatePostInit.Valid)
		{
			delegatePostInit.Invoke(this);
		}
    }
	
    public virtual void OnUpdate()
    {
        if (m_Visual != null)
        {
            m_Visual.OnUpdate();
        }
    }
    public virtual void OnGridChanged()
    {
    }
    public virtual void FromDescription(CEntityDescriptionContainer _Description)
    {
        m_DescriptionContainer = _Description;

        CEntityDescription desc = m_DescriptionContainer.Description;

        // Create the producers from the EntityDescription.
        if (desc.Producers != null)
        {
            for (int i = 0; i < desc.Producers.Length; ++i)
            {
                // If a type id appears twice in the description, the same producer is reused and
                // FromDescription is applied to it again.
                CRProducerBase producer = GetOrCreateProducer(desc.Producers[i].m_TypeId);
                producer.FromDescription(desc.Producers[i]);
            }
        }
    }
    public virtual void OnClick()
    {
    }
    public virtual void OnDeInit()
    {
        // Producers are only deinitialized if they were initialized. The visual is hidden and
        // destroyed either way, and m_bDestroyed is always set.
        if (m_bEntityInitialized)
        {
            DeInitProducers();
        }

        if (m_Visual != null)
        {
            // Deactivate visual so it doesn't keep being rendered while being destroyed.
            m_Visual.gameObject.SetActive(false);

            UnityEngine.Object.Destroy(m_Visual.gameObject);
        }
        m_bDestroyed = true;
    }
    public void AddProducer(CRProducerBase _Producer)
    {
        // A typeId of 0 means the factory never assigned one.
        if (_Producer.typeId == 0)
        {
            throw new GameConfigException("A producer instance's typeId was not set. Did you not create it via EntityFactory?");
        }

        if (m_Producers == null)
        {
            // The first producer creates both the list and the by-type lookup.
            m_Producers = new List<CRProducerBase>();
            m_ProducersByType = new Dictionary<int, CRProducerBase>();
        }
        else
        {
            // A duplicate type id throws, so each type appears once in both the list and the
            // lookup.
            if(m_ProducersByType.ContainsKey(_Producer.typeId))
            {
                CDralaviaDebug.LogError("has producer: " + GetProducerOrNull(_Producer.typeId));
                throw new GameConfigException("A producer of type " + _Producer.GetType() +
                    " (typeId: " + _Producer.typeId +
                    ") has already been added to entity " + ToString());
            }
        }

        m_ProducersByType[_Producer.typeId] = _Producer;
        // The list keeps add order, which init, deinit, ForEach and the generic lookup all follow.
        m_Producers.Add(_Producer);
    }

	public T GetProducer<T>() where T : CRProducerBase
	{
		T Producer = GetProducerOrNull<T>();
        if (Producer == null)
            throw new GameConfigException("Producer of type " + typeof(T) + " not registered with entity " + ToString());

		return Producer;
	}
	
    public T GetProducerOrNull<T>() where T : CRProducerBase
    {
        if (m_Producers == null) {
            return null;
        }

        // Returns the first producer in add order that is assignable to T, so subclasses of T also
        // match.
        for (int i = 0; i < m_Producers.Count; ++i) {
            var cast = m_Producers[i] as T;
            if (cast != null) {
                return cast;
            }
        }

        return null;
    }

    public CRProducerBase GetProducer(int _TypeId)
    {
        CRProducerBase Producer = GetProducerOrNull(_TypeId);
        if (Producer == null)
            throw new GameConfigException("Producer of type " + CEntityFactory.Instance.DebugPrintType(_TypeId) + " not registered with entity " + ToString());

        return Producer;
    }
    public CRProducerBase GetProducerOrNull(int _TypeId)
    {
        // Matches the exact type id only, unlike the generic lookup.
        if (m_ProducersByType != null && m_ProducersByType.ContainsKey(_TypeId))
            return (m_ProducersByType[_TypeId]);

        return (null);
    }
	
    public T GetOrCreateProducer<T>()  where T : CRProducerBase
    {
        int typeId = CEntityFactory.GetTypeId(typeof(T));
        return (T)GetOrCreateProducer(typeId);
    }

    public CRProducerBase GetOrCreateProducer(int _TypeId)
    {
        CRProducerBase result = GetProducerOrNull(_TypeId);
        if (result == null)
        {
            // The producer is created through the factory so its typeId is set before AddProducer
            // checks it.
            result = (CRProducerBase)CEntityFactory.Instance.CreateFactoryItem(_TypeId);
            AddProducer(result);
        }
        return (result);
    }
    private void InitProducers()
    {
        if (m_Producers != null)
        {
            for (int i = 0; i < m_Producers.Count; ++i)
            {
                m_Producers[i].Init(this);
            }
        }
    }
    private void DeInitProducers()
    {
        if (m_Producers != null)
        {
            for (int i = 0; i < m_Producers.Count; ++i)
            {
                m_Producers[i].DeInit();
            }
        }
    }

    public void ForEachProducer(System.Action<CRProducerBase> _Action)
    {
        if (m_Producers != null)
        {
            for (int i = 0; i < m_Producers.Count; ++i)
            {
                _Action(m_Producers[i]);
            }
        }
    }

    public void ForEachProducerOfType<T>(System.Action<T> _Action)  where T : CRProducerBase
    {
        if (m_Producers != null)
        {
            for (int i = 0; i < m_Producers.Count; ++i)
            {
                var cast = m_Producers[i] as T;
                if (cast == null)
                    continue;

                _Action(cast);
            }
        }
    }

    public virtual bool IsUpgrading() { return false; }
    public virtual void OnOverheadButtonPressed(string _buttonId)
    {
        if(m_Producers != null)
        {
            for (int i = 0; i < m_Producers.Count; ++i)
            {
                m_Producers[i].OnEntityOverheadButtonPressed(_buttonId);
            }
        }
    }

    /// <summary>
    /// Called when one of our producers is claimed. This is our opportunity to act 
    /// on that.  It isn't required however case in some cases claiming will not 
    /// immediately occur.
    /// </summary>
    /// <param name="aProducer">Reference to the producer object that was just claimed</param>
    internal virtual void OnProducerClaimed(CRProducerBase aProducer)
    {
        
    }

    /// <summary>
    /// Called by the producer when this type of producer is ready 
    /// to be activated. All requirements for it's activation have
    /// been met. This is our opportunity to improve visuals etc
    /// and to do any rule checking for if this producer is available
    /// for activation.
    /// </summary>
    /// <param name="aProducer"></param>
    internal virtual void OnProducerReadyForProduction(CRProducerBase aProducer)
    {
        
    }

    /// <summary>
    /// Called by the producer when a state change has occured
    /// This should be implemented for any behavior that needs
    /// to occur on a state change.
    /// aProducerLeft = Reference to the producer object requesting 
    /// the state change.
    /// </summary>
    internal virtual void OnProducerStateChanged(CRProducerBase aProducer, CRProducerBase.EState _stateLeft, CRProducerBase.EState _stateEntered)
    {
        
    }

    /// <summary>
    /// Called by the producer when production has started.
    /// </summary>
    /// <param name="aProducer">Reference to the producer object that
    /// started production</param>
    internal virtual void OnProducerStarted(CRProducerBase aProducer)
    {
        
    }

    /// <summary>
    /// Called by the producer when production has finished. This 
    /// is our chance to give the player his reward.
    /// </summary>
    /// <param name="aProducer">Reference to the producer object that
    /// finished production</param>
    internal virtual void OnProducerFinished(CRProducerBase aProducer)
    {
        
    }

    public override string ToString() {
        // FromDescription must have run first. AddProducer's duplicate error also calls this.
        CEntityDescription desc = DescriptionContainer.Description;

        return desc.m_Name + " uid:" + uid;
    }

    public virtual string ToStringDetailed()
    {
        CEntityDescription desc = DescriptionContainer.Description;
        return desc.m_Name + " "
                    + "uid:" + uid + " "
                    + "id:" + desc.m_Id + " "
                    + "at " + "[" + m_GridPosition.x + "," + m_GridPosition.y + "]";
    }
}

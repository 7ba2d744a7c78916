/*
 * Runs and persists resource producers that are owned by entities. Each managed frame, when
 * updating is enabled and the clock has moved, every entity's producers get the current time, and
 * dirty producers are then pushed to the game service one by one. Producers get a uid from a
 * shared counter when first synced or saved, and registering them in one dictionary keeps those
 * uids unique. Saving gathers active producers into serial data, and loading clears the registry
 * and hands each saved record back to the matching producer on its owner entity.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;


public class CProductionManager : CSerializableManagerBase
{
	// private static members
	static private CProductionManager m_Instance = null;

	// private members
	SRDateTime m_PreviousFrameTime;
	SRDateTime m_CurrentFrameTime;
	SRTimeSpan m_GAP; // generic Adaptation point :D

	// public members
	private CProductionManagerSerialData m_SerialData = null;

	public CDralaviaGenericDelegate<System.Action<CProducedResource>> OnResourceProduced;

	// private temporary
	private int m_NextProducerUid = 0;
	private bool m_UpdatingEnabled = false;
	private bool m_SerializationEnabled = false;

	/// <summary>
	/// Maps uid to producer for every producer registered so far, and is used to detect uids that
	/// are taken.
	/// </summary>
	private Dictionary<int, CRProducerBase> m_Producers = new Dictionary<int, CRProducerBase>(); // resource uids are in a per-entity context

	public static CProductionManager Instance
	{
		get
		{
			return m_Instance;
		}
	}

	public bool updatingEnabled
	{
		get
		{
			return m_UpdatingEnabled;
		}
		set
		{
			m_UpdatingEnabled = value;
		}
	}

	public bool serializationEnabled
	{
		get
		{
			return m_SerializationEnabled;
		}
		set
		{
			m_SerializationEnabled = value;
		}
	}

	public SRDateTime CurrentFrameTime
	{
		get
		{
			return m_CurrentFrameTime;
		}
	}

	protected override void OnAddManager()
	{
		m_Instance = this;

		// Updating starts off and has to be switched on by a caller; serialization starts on.
		updatingEnabled = false;
		serializationEnabled = true;

		base.OnAddManager();
	}

	protected override void OnRemoveManager()
	{
		m_Instance = null;

		base.OnRemoveManager();
	}

	/// <summary>
	/// Only resets the uid registry; the producers themselves and their uids on entities are left
	/// alone.
	/// </summary>
	public void Clear()
	{
		m_NextProducerUid = 0;
		m_Producers = new Dictionary<int, CRProducerBase>();
	}

	protected override void OnUpdateManager(float aTimeElapsed)
	{
		base.OnUpdateManager(aTimeElapsed);

		if(!updatingEnabled)
		{
			return;
		}

		// calculate current frame time
		m_CurrentFrameTime = SRDateTime.Now();

		// calculate at generic adaptation points
		if(m_CurrentFrameTime != m_PreviousFrameTime)
		{
			CEntityManager.Instance.ForEachEntity(PerformAllUpdates);
		}

		// synchronize changed producers with back-end
		if(serializationEnabled)
		{
			CEntityManager.Instance.ForEachEntity(SyncDirtyProducers);
		}

		// store current frame time as old frame time
		m_PreviousFrameTime = m_CurrentFrameTime;
	}

	public void FinishAllProducers()
	{
		CEntityManager.Instance.ForEachEntity(FinishProducersIn);
	}

	/// <summary>
	/// Callback for ForEachEntity; only producers that are still running are marked done.
	/// </summary>
	private void FinishProducersIn(CEntity _Entity)
	{
		if(_Entity.Producers != null)
		{
			for(int i=0; i < _Entity.Producers.Count; i++)
			{
				if(_Entity.Producers[i].IsRunning)
				{
					_Entity.Producers[i].SetDone();
				}
			}
		}
	}

	private void PerformAllUpdates(CEntity _Entity)
	{
		if(_Entity.Producers != null)
		{
			for(int i=0; i < _Entity.Producers.Count; i++)
			{
				_Entity.Producers[i].OnUpdate(m_CurrentFrameTime);
			}
		}
	}

	public void SyncDirtyProducers(CEntity _Entity)
	{
		if(_Entity.Producers != null)
		{
			for(int i=0; i < _Entity.Producers.Count; i++)
			{
				CRProducerBase actProducer = _Entity.Producers[i];

				// A producer is assigned a uid before it is serialized, so the record sent out has
				// a real uid and not -1.
				if(actProducer.dirty)
				{
					// make sure producer uid is initialized
					if(actProducer.uid == -1)
					{
						RegisterProducer(actProducer);
					}

					HarborMaster.CSerializedProducer serialProducer = actProducer.Serialize();

					HarborMaster.CGameServiceManager.Instance.SyncProducer(serialProducer);

					// Cleared only after the sync call returns, so an exception thrown there
					// leaves the producer dirty for the next frame.
					actProducer.dirty = false;
				}
			}
		}
	}

	/// <summary>
	/// Keeps an existing uid as it is, which lets deserialized producers keep their saved ids; a
	/// clash logs every registered producer in detail and then throws.
	/// </summary>
	private void RegisterProducer(CRProducerBase _Producer)
	{
		if(_Producer.uid == -1)
		{
			_Producer.uid = GetNextProducerUid();
		}

		if(m_Producers.ContainsKey(_Producer.uid))
		{
			CRProducerBase r = null;
			foreach(CRProducerBase aProducer in m_Producers.Values)
			{
				r = aProducer;
				CDralaviaDebug.LogError(r.ToStringDetailed());
			}
			throw new HarborMaster.GameConfigException("A producer with uid " + _Producer.uid + " is already registered!");
		}

		m_Producers[_Producer.uid] = _Producer;
	}

	/// <summary>
	/// Probes upward from the counter for a uid the dictionary lacks and wraps to 0 on int
	/// overflow; for example, with counter 3 and uids 3 and 4 taken it returns 5 and leaves the
	/// counter at 6. It throws once the probe gets back to its start.
	/// </summary>
	private int GetNextProducerUid()
	{
		int trial = m_NextProducerUid;

		while(m_Producers.ContainsKey(m_NextProducerUid))
		{
			m_NextProducerUid++;
			if(m_NextProducerUid < 0)
			{
				m_NextProducerUid = 0;
			}
			if(m_NextProducerUid == trial)
			{
				throw new HarborMaster.GameConfigException("No free uid available!");
			}
		}

		int r = m_NextProducerUid;
		m_NextProducerUid++;
		if(m_NextProducerUid < 0)
		{
			m_NextProducerUid = 0;
		}

		return r;
	}

	public CProductionManagerSerialData Serialize()
	{
		// The field holds the target that the SerializeProducersIn callback appends to during the
		// walk over entities.
		m_SerialData = new CProductionManagerSerialData();

		CEntityManager.Instance.ForEachEntity(SerializeProducersIn);

		return m_SerialData;
	}

	private void SerializeProducersIn(CEntity _Entity)
	{
		if(_Entity.Producers != null)
		{
			for(int i=0; i < _Entity.Producers.Count; i++)
			{
				CRProducerBase aProducer = _Entity.Producers[i];

				// Inactive producers are left out of the saved data.
				if(aProducer.IsActive)
				{
					if(aProducer.uid == -1)
					{
						RegisterProducer(aProducer);
					}

					HarborMaster.CSerializedProducer serialProducer = aProducer.Serialize();

					m_SerialData.producers.Add(serialProducer);
				}
			}
		}
	}

	public override void OnDeSerialize(Stream _Stream)
	{
		StreamReader sr = new StreamReader(_Stream, Encoding.UTF8);

		SimpleJSON.JSONNode jSerialData = SimpleJSON.JSON.Parse(sr.ReadToEnd());
		CProductionManagerSerialData serialData = new CProductionManagerSerialData(jSerialData);

		OnDeSerialize(serialData);
	}

	/// <summary>
	/// Records whose owner entity or producer type cannot be found are marked destroyed and sent to
	/// the game service. Matched producers load their state first and are registered after, so any
	/// saved uid is kept.
	/// </summary>
	public void OnDeSerialize(CProductionManagerSerialData _serialData)
	{
		Clear();

		for(int i=0; i < _serialData.producers.Count; i++)
		{
			HarborMaster.CSerializedProducer actSerialProducer = _serialData.producers[i];

			CEntity owner = CEntityManager.Instance.GetEntityByUIDOrNull(actSerialProducer.ownerUid);
			
			if(owner == null)
			{
				CDralaviaDebug.LogError("Owner entity with uid " + actSerialProducer.ownerUid + " for serialized producer with uid " + actSerialProducer.uid + " not exist");
				actSerialProducer.destroyed = true;
				HarborMaster.CGameServiceManager.Instance.SyncProducer(actSerialProducer);
			}
			else
			{
				CRProducerBase producer = owner.GetProducerOrNull(actSerialProducer.typeId);

				if(producer == null)
				{
					CDralaviaDebug.LogError("Owner entity with uid " + actSerialProducer.ownerUid + " has no producer of type " + CEntityFactory.Instance.DebugPrintType(actSerialProducer.typeId) + " saved in serialized producer with uid " + actSerialProducer.uid);
					actSerialProducer.destroyed = true;
					HarborMaster.CGameServiceManager.Instance.SyncProducer(actSerialProducer);
				}
				else
				{
					producer.OnDeSerialize(actSerialProducer);
					RegisterProducer(producer);
				}
			}
		}
	}
}

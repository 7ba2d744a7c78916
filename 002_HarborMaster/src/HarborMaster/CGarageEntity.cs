/*
 * A single stored garage item: the serialized data of a ship or building, plus a uid, a creation
 * time and two flags that drive server sync. The manager assigns the uid, syncs the entity
 * whenever Dirty is set, and deletes it after MarkForRemoval. The constructors and factory methods
 * build new entries from an entity id or a live entity. DeSerialize rebuilds an entry from a save.
 * Serialize writes either the full record or, once the entry is marked, just a destroyed
 * tombstone.
 */
using Dralavia;
using UnityEngine;

namespace HarborMaster
{
	public class CGarageEntity : IUIDObject
	{
		private CEntityDescriptionContainer m_Description;
		private CSerializedEntity m_SerialData;
		private SRDateTime m_TimestampOfCreation = SRDateTime.Invalid;
		/// <summary>
		/// -1 means no uid has been allocated yet; CGarageManager.AddEntity asserts this before
		/// registering.
		/// </summary>
		private int m_Uid = -1;
		private bool m_MarkedForRemoval;
		private bool m_Dirty;

		public CGarageEntity()
		{
		}

		public CGarageEntity(CSerializedEntity _serialData)
		{
			m_Description = new CEntityDescriptionContainer(_serialData.id);
			m_SerialData = _serialData;
			// New entries start dirty so the next manager update pushes them to the server.
			Dirty = true;
		}

		public CGarageEntity(CEntity _entity)
		{
			m_Description = new CEntityDescriptionContainer(_entity.EntityId);
			// Set explicitly to 0 seconds instead of the Invalid default; AddEntity compares the
			// timestamp against Invalid to decide whether to stamp it with the current time.
			m_TimestampOfCreation = new SRDateTime(0);

			// Only stationary and ship entities can be serialized into the garage; any other type
			// throws.
			switch (m_Description.GetEntityType())
			{
				case CRTypes.EEntityIdMask.STATIONARY:
				{
					CEntityStationary entityStationary = (CEntityStationary) _entity;
					m_SerialData = entityStationary.Serialize();
					break;
				}
				case CRTypes.EEntityIdMask.SHIP:
				{
					CEntityShip entityShip = (CEntityShip) _entity;
					m_SerialData = entityShip.Serialize();
					break;
				}
				default:
					throw new GameLogicException("Entity " + _entity.EntityId + " is of an unsupported type for putting into garage.");
			}
			Dirty = true;
		}

		#region IUIDObject members

		public int uid
		{
			get { return m_Uid; }
			set { m_Uid = value; }
		}

		#endregion

		public SRDateTime Timestamp
		{
			get { return m_TimestampOfCreation; }
			set { m_TimestampOfCreation = value; }
		}

		public CSerializedEntity SerializedData
		{
			get { return m_SerialData; }
		}

		public bool Dirty
		{
			get { return m_Dirty; }
			set { m_Dirty = value; }
		}

		public bool IsMarkedForRemoval
		{
			get { return m_MarkedForRemoval; }
		}

		public static CGarageEntity Create(int _entityId)
		{
			// Any id whose type is not SHIP is built as a stationary, including ids of other
			// types.
			if (CRTypes.GetEntityTypeFromId(_entityId) == CRTypes.EEntityIdMask.SHIP)
			{
				return CreateShip(_entityId);
			}
			return CreateStationary(_entityId);
		}

		public static CGarageEntity CreateStationary(int _stationaryId)
		{
			CSerializedStationary serialData = new CSerializedStationary();
			serialData.id = _stationaryId;
			// Fresh stationaries start at stage 1.
			serialData.stage = 1;
			return new CGarageEntity(serialData);
		}

		public static CGarageEntity CreateShip(int _shipId)
		{
			CSerializedShip serialData = new CSerializedShip();
			serialData.id = _shipId;
			return new CGarageEntity(serialData);
		}

		public CEntityDescriptionContainer DescriptionContainer
		{
			get { return m_Description; }
		}

		public int EntityId
		{
			get { return m_Description.Id; }
		}

		internal void MarkForRemoval()
		{
			m_MarkedForRemoval = true;
			// Dirty makes the next manager update sync the destroyed record before garbage
			// collection drops the entry in that same pass.
			Dirty = true;
		}

		public CSerializedGarageEntity Serialize()
		{
			CSerializedGarageEntity serial = new CSerializedGarageEntity();
			serial.uid = m_Uid;
			serial.destroyed = m_MarkedForRemoval;
			// A removed entry is written only as uid plus destroyed flag; the timestamp and entity
			// data are left out.
			if (!m_MarkedForRemoval)
			{
				serial.timestamp = m_TimestampOfCreation.Seconds;
				serial.entityData = m_SerialData;
			}
			return serial;
		}

		public void DeSerialize(CSerializedGarageEntity _serialData)
		{
			CDralaviaDebug.Assert(!_serialData.destroyed, "Don't try do deserialized an already destroyed entity!");
			CDralaviaDebug.Assert(!(_serialData.entityData == null), "serial data must contain embedded entity data!");

			m_Uid = _serialData.uid;
			m_TimestampOfCreation = new SRDateTime(_serialData.timestamp);
			m_SerialData = _serialData.entityData;
			// The description is looked up through the factory, not built from the id as the
			// constructors do.
			CEntityDescription entityDescription = CEntityFactory.Instance.GetDescription(_serialData.entityData.id);
			m_Description = new CEntityDescriptionContainer(entityDescription);
			// The entry now matches the stored state, so it is not re-synced.
			m_Dirty = false;
		}
	}
}

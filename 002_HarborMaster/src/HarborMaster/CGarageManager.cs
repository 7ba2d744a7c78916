/*
 * Owns the player's garage of stored ships and buildings and is reachable through a static
 * instance set while the manager is registered. AddEntity gives each entry a uid, reports a KPI
 * and may queue a "bought items" dialog for entries newer than the last notification. RemoveEntity
 * only marks an entry. The periodic update syncs dirty entries to the game service and then
 * removes marked ones, so an entry stays visible through GetEntity until that update runs.
 * Claiming an entry spawns a ship right away, or starts placement of a stationary, and removes the
 * entry once spawning succeeds. Save data round-trips as JSON through CGarageManagerSerialData.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using Dralavia;
using Dralavia.Utils;
using SimpleJSON;
using UnityEngine;
using HarborMaster.Gui;

namespace HarborMaster
{
	public class CGarageManager : CSerializableManagerBase
	{
		static CGarageManager ms_Instance;
		private CGarage m_Garage = new CGarage();
		private CUIDAllocator<CGarageEntity> m_UIDAllocator = new CUIDAllocator<CGarageEntity>(false);

		/// <summary>
		/// Newest time for which a notification was shown; it only moves forward.
		/// </summary>
		private SRDateTime m_LastNotificationDate = SRDateTime.Invalid;
		/// <summary>
		/// Entries stamped in AddEntity that have not yet been reported; cleared on each
		/// notification check.
		/// </summary>
		private List<CGarageEntity> m_FreshEntities = new List<CGarageEntity>();

		public CGarageManager()
		{
		}

		public static CGarageManager Instance
		{
			get { return ms_Instance; }
		}

		public void Clear()
		{
			m_Garage.Clear();
			m_UIDAllocator.Clear();
		}

		public SRDateTime LastNotificationDate
		{
			get { return m_LastNotificationDate;  }
		}

		public void UpdateLastNotificationDate(SRDateTime _date)
		{
			if (m_LastNotificationDate.Seconds < _date.Seconds)
			{
				m_LastNotificationDate.Seconds = _date.Seconds;
			}
		}


		protected override void OnAddManager()
		{
			base.OnAddManager();

			ms_Instance = this;
			// With updating off, the sync and garbage collection in OnUpdateManager do nothing
			// until updatingEnabled is set again.
			updatingEnabled = false;
		}

		protected override void OnRemoveManager()
		{
			base.OnRemoveManager();

			ms_Instance = null;
		}

		public void AddEntity(CGarageEntity _entity, HarborMaster.KPI.CGarageEntityKPI _kpi)
		{
			CDralaviaDebug.Assert(_entity.uid == -1, "That entity seems to be already registered.");
			m_UIDAllocator.AllocateAndRegisterUID(_entity);
			m_Garage.entities.Add(_entity);

			// Only entries without a timestamp get the current time and count as fresh; entries
			// that already have a time keep it.
			if (_entity.Timestamp == SRDateTime.Invalid)
			{
				_entity.Timestamp = SRDateTime.Now();
				m_FreshEntities.Add(_entity);
			}
			_kpi.entityUID = _entity.uid;
			CKPIManager.Instance.AddKPI(_kpi);

			CheckForNewEntitiesAndNotify();
		}

		public void RemoveEntity(CGarageEntity _entity, HarborMaster.KPI.CGarageEntityKPI _kpi) {
			CDralaviaDebug.Assert(m_Garage.entities.Contains(_entity), "Entity to remove not in garage at all.");
			// The entry stays in the list until OnUpdateManager syncs its destroyed record and
			// garbage-collects it.
			_entity.MarkForRemoval();
			_kpi.entityUID = _entity.uid;
			CKPIManager.Instance.AddKPI(_kpi);
		}

		public int GetNumEntities()
		{
			return m_Garage.entities.Count;
		}

		public CGarageEntity GetEntity(int _idx)
		{
			// Indices include entries already marked for removal but not yet collected.
			return m_Garage.entities[_idx];
		}

		public void CheckForNewEntitiesAndNotify()
		{
			CGarageEntity newestEntity = null;
			List<CGarageEntity> newEntities = new List<CGarageEntity>();

			foreach (CGarageEntity entity in m_Garage.entities)
			{
				// An entry is new when its time is later than the last notification or when it
				// sits in the fresh list. Example: last notification at 100 s and an entry stamped
				// at 100 s fails the time test but is still reported through the fresh list.
				if(entity.Timestamp.Seconds <= m_LastNotificationDate.Seconds && !m_FreshEntities.Contains(entity)) {
					continue;
				}

				newestEntity = entity;
				newEntities.Add(newestEntity);
			}

			CDralaviaDebug.Log("New entities in garage: "+newEntities.Count);

			if (newEntities.Count > 0)
			{
				CBoughtItemsDialogParams dialogParams = new CBoughtItemsDialogParams();
				dialogParams.entities = newEntities;
				CLogicQueueManager.Instance.QueueLogic<CBoughtItemsDialog>(dialogParams);
			}

			m_FreshEntities.Clear();
			// Moves the notification mark to now so the same entries are not reported again.
			UpdateLastNotificationDate(SRDateTime.Now());
		}


		public bool TryCreateEntityFromGarage(CGarageEntity _garageEntity)
		{
			if (CEntityManager.Instance.isForeignHarborLoaded) {
				// Claiming is refused while a foreign harbor is loaded; a dialog is queued and the
				// entry stays.
				CLogicQueueManager.Instance.QueueLogic<CDialog>(new CRDialogIds("NotOnForeignHarbor", 10000, 10122) );
				return false;
			}
			else if (_garageEntity.DescriptionContainer.GetEntityType() == CRTypes.EEntityIdMask.SHIP)
			{
				return SpawnShip(_garageEntity);
			}
			return SpawnStationary(_garageEntity);
		}

		bool SpawnShip(CGarageEntity _garageEntity)
		{
			// Premium ships skip the fleet-size limit; otherwise the helper shows its error and
			// the claim fails.
			if(!_garageEntity.DescriptionContainer.ShipDescription.IsPremium && CDialogHelper.ShowErrorDialogIfMaxFleetSizeReached()) {
				return false;
			}

			CEntityShip entity = (CEntityShip) CEntityFactory.Instance.CreateEntity(_garageEntity.DescriptionContainer);
			CEntityManager.Instance.AddEntity(entity);
			// Reuses the entry's own stored ship data but overrides uid, state, cargo and travel
			// count, so the ship keeps its saved data yet starts over, ready to enter the harbor.
			CSerializedShip serial = (CSerializedShip)_garageEntity.SerializedData;
			serial.uid = entity.uid;
			serial.state = CEntityShip.EState.READY_TO_ENTER_HARBOR;
			serial.cargo = CRTypes.EWorldLocation.NONE;
			serial.numTravelsDone = 0;
			entity.OnDeSerialize(serial);
			entity.dirty = true;

			HarborMaster.KPI.CGarageEntityKPI garageKPIEvent = new HarborMaster.KPI.CGarageEntityKPI(KPI.EKPIType.GARAGE_ENTRY_CLAIMED, KPI.EKPIReason.REASON_SHIP_CONSTRUCTION, _garageEntity.EntityId);
			garageKPIEvent.entityUID = entity.uid;
			garageKPIEvent.garageEntryUID = _garageEntity.uid;

			RemoveEntity(_garageEntity, garageKPIEvent);

			KPI.CKPI newShipKPI = new KPI.CEntityKPI(KPI.EKPIType.ENTITY_ADDED_FROM_GARAGE, entity.uid, entity.EntityId);
			CKPIManager.Instance.AddKPI(newShipKPI);

			return true;
		}
		

		bool SpawnStationary(CGarageEntity _garageEntity) {
			CSpawnStationaryParams spawnParams = new CSpawnStationaryParams();
			spawnParams.Description = _garageEntity.DescriptionContainer.StationaryDescription;
			spawnParams.GarageEntity = _garageEntity;
			spawnParams.OnSuccess = OnSpawnSucceeded;
			spawnParams.OnAbort = OnSpawnAborted;
			CEntityManager.Instance.EnableAutomaticalEditMode();
			CEntityFactory.Instance.CreateAndSpawnStationary(spawnParams);

			// Returns true as soon as placement starts; the entry is removed only in
			// OnSpawnSucceeded, and an abort leaves it in the garage.
			return true;
		}

		void OnSpawnSucceeded(CEntityStationary _newEntity, CSpawnStationaryParams _spawnParams) {
			CGarageEntity garageEntity = _spawnParams.GarageEntity;
			CDralaviaDebug.Assert(garageEntity != null);

			KPI.CGarageEntityKPI garageKPIEvent = new KPI.CGarageEntityKPI(KPI.EKPIType.GARAGE_ENTRY_CLAIMED, KPI.EKPIReason.REASON_BUILDING_CONSTRUCTION, _newEntity.EntityId);
			garageKPIEvent.entityUID = _newEntity.uid;
			garageKPIEvent.garageEntryUID = garageEntity.uid;
			RemoveEntity(garageEntity, garageKPIEvent);

			KPI.CKPI stationaryKPI = new KPI.CEntityKPI(KPI.EKPIType.ENTITY_ADDED_FROM_GARAGE, _newEntity.uid, _newEntity.EntityId);
			CKPIManager.Instance.AddKPI(stationaryKPI);
		}

		void OnSpawnAborted(CSpawnStationaryParams _spawnParams) { }

		protected override void OnUpdateManager(float aTimeElapsed)
		{
			base.OnUpdateManager(aTimeElapsed);

			if (!updatingEnabled) {
				return;
			}

			foreach (CGarageEntity entity in m_Garage.entities)
			{
				if (!entity.Dirty)
				{
					continue;
				}

				// Entries loaded or added without a uid get one before their first sync.
				if (entity.uid == -1) {
					// Entity data not yet updated with server, update once now
					m_UIDAllocator.AllocateAndRegisterUID(entity);
				}
				CSerializedGarageEntity serial = entity.Serialize();
				CGameServiceManager.Instance.SyncGarageEntity(serial);
				entity.Dirty = false;
			}

			// Garbage collection
			for (int i = m_Garage.entities.Count - 1; i >= 0; --i)
			{
				// The list is walked from the end so removing entry i does not shift entries not
				// yet visited.
				CGarageEntity data = m_Garage.entities[i];
				if (data.IsMarkedForRemoval)
				{
					m_Garage.entities.Remove(data);
					m_UIDAllocator.FreeUID(data);
				}
			}
		}

		public override void OnSerialize(Stream _Stream)
		{
			CGarageManagerSerialData serial = Serialize();
			var writer = new StreamWriter(_Stream, Encoding.UTF8);
			writer.Write(serial.ToJSON().ToString());
			// The writer is flushed but not disposed, because disposing a StreamWriter also closes
			// the caller's stream.
			writer.Flush();
		}

		public CGarageManagerSerialData Serialize()
		{
			CGarageManagerSerialData data = new CGarageManagerSerialData();
			for (int i = 0; i < m_Garage.entities.Count; ++i)
			{
				// Marked entries are included as destroyed records.
				CSerializedGarageEntity serial = m_Garage.entities[i].Serialize();
				data.entities.Add(serial);
			}
			return data;
		}

		public override void OnDeSerialize(Stream _Stream)
		{
			var reader = new StreamReader(_Stream, Encoding.UTF8);
			JSONNode serial = JSON.Parse(reader.ReadToEnd());
			CGarageManagerSerialData data = new CGarageManagerSerialData(serial);
			OnDeSerialize(data);
		}

		public void OnDeSerialize(CGarageManagerSerialData _data)
		{
			// The existing entries are dropped, so the loaded data replaces the garage instead of
			// merging with it.
			m_Garage.Clear();

			for (int i = 0; i < _data.entities.Count; ++i)
			{
				CGarageEntity garageEntity = new CGarageEntity();
				garageEntity.DeSerialize(_data.entities[i]);

				m_UIDAllocator.AllocateAndRegisterUID(garageEntity);

				m_Garage.entities.Add(garageEntity);
			}
		}
	}
}

/*
 * Boolean trigger node that, when triggered, spawns a temporary ship from the description with
 * ShipId, ties it to the quest and reports its uid on the Ship UID output. The ship is set up by
 * deserializing a hand-built state into it. A KPI entry is recorded, a time-limited visit producer
 * is started when Duration is not negative, and a localized radar message is queued. ShipId and
 * Duration come from the node XML, and the ship uid goes into the savegame. When a triggered quest
 * is reloaded without its ship, the spawn is repeated on the next Update.
 */
using System.Collections.Generic;
using Dralavia.Xml;
using HarborMaster.KPI;

namespace HarborMaster
{
	public class CQuestGenericSpawnShip : CQuestBooleanTriggerNode
	{
		private int m_ShipId = 0;
		public int ShipId
		{
			get { return this.m_ShipId; }
			set { this.m_ShipId = value; }
		}

		/// <summary>
		/// Set when a reload finds the spawned ship missing. Update consumes it by calling
		/// OnTrigger once.
		/// </summary>
		private bool m_UpdateTriggered = false;

		private int m_shipUID = -1;
		public int ShipUID
		{
			get { return this.m_shipUID; }
		}

		/// <summary>
		/// Visit length handed to the producer; a value of -1 or lower starts no time-limited
		/// visit.
		/// </summary>
		private int m_duration = 300;
		public int Duration
		{
			get { return this.m_duration; }
			set { this.m_duration = value; }
		}

		public override void OnQuestAdded (bool _isNew)
		{
			base.OnQuestAdded (_isNew);

			if(Triggered)
			{
				CEntityShip ship = CEntityManager.Instance.GetEntityByUIDOrNull(m_shipUID) as CEntityShip;
				// The ship counts as lost when no entity has the saved uid or when the entity
				// belongs to another quest.
				if(ship == null || ship.questId != this.ParentContainer.Quest.uid)
				{
					CDralaviaDebug.LogError("CQuestGenericSpawnShip: Spawned ship with uid " + m_shipUID + " from Quest " + Quest.uid + " is lost. Should not have happened. Triggering again.");
					m_UpdateTriggered = true;
				}
			}
		}

        public CQuestGenericSpawnShip()
        {
        }
		protected override void OnTrigger()
		{
			base.OnTrigger();

			CGenericNodeContactValue<bool> PreventSpawnContact	= GetInput("Prevent Spawn") as CGenericNodeContactValue<bool>;
			// A true Prevent Spawn input skips spawning, but base.OnTrigger has already run.
			if(PreventSpawnContact != null && PreventSpawnContact.Value)
			{
				return;
			}

			CEntityDescription sd = CEntityFactory.Instance.GetShipDescription(m_ShipId);
			CEntityShip spawnedShip = (CEntityShip) CEntityFactory.Instance.CreateEntity(new CEntityDescriptionContainer(sd));

			// spawn ship

			if(spawnedShip != null)
			{
				CEntityManager.Instance.AddEntity(spawnedShip);

				// serialize spawned ship differently to get correct quest id
				CSerializedShip sship = new CSerializedShip();			
				sship.uid = spawnedShip.uid;
				m_shipUID = spawnedShip.uid;
				sship.state = CEntityShip.EState.READY_TO_ENTER_HARBOR;
				sship.questId = ParentContainer.Quest.uid;
				sship.cargo = CRTypes.EWorldLocation.NONE;
				sship.numTravelsDone = 0;
    
		        // The ship's state, quest id, empty cargo and zero travel count are all applied by
		        // deserializing this hand-built record into it.
		        spawnedShip.OnDeSerialize(sship);
				spawnedShip.dirty = true;



				// create KPI
				CEntityKPI kpi = new CEntityKPI(EKPIType.TEMPORARY_SHIP_ADDED, spawnedShip.uid, spawnedShip.EntityId);

				kpi.quest = spawnedShip.questId;
				CKPIManager.Instance.AddKPI(kpi);

                // finite ship, create visit producer
                if (m_duration > -1)
                {
                    CSerializedProducer serializedProducer = new CSerializedProducer();
                    // The producer starts running from the current time and lasts Duration.
                    serializedProducer.beginTime = SRDateTime.Now().Seconds;
                    serializedProducer.duration = m_duration;
                    serializedProducer.state = CRProducerBase.EState.RUNNING;

                    CTimeLimitedVisitProducer visitProducer = (CTimeLimitedVisitProducer)spawnedShip.GetProducer<CTimeLimitedVisitProducer>();
                    visitProducer.OnDeSerialize(serializedProducer);
                    visitProducer.dirty = true;
                }

				string shipName = CDralaviaLocaManager.GetInstance().Get(spawnedShip.DescriptionContainer.ShipDescription.m_LocaId);

				string text = CDralaviaLocaManager.GetInstance().Get(10033, shipName);
				CMessageHUDExtended.currentInstance.DisplayMessage(text, MessageHUDBehaviour.QUEUED, "sfx_gui_radar_info");
			}
		}

		public override void Update()
		{
			base.Update();

			if(m_UpdateTriggered)
			{
				OnTrigger();
				m_UpdateTriggered = false;
			}

			CGenericNodeContactValue<int> shipUIdContact = GetOutput("Ship UID") as CGenericNodeContactValue<int>;
			if (shipUIdContact != null)
			{
				shipUIdContact.Value = m_shipUID;
			}
		}

		public override void Serialize(XmlNode myNode, Dictionary<CNodeContact,Dralavia.Xml.XmlElement> serializedContacts, bool useReflection)
		{
			base.Serialize(myNode, serializedContacts, useReflection);
			
			XmlHelper.AddAttribute(myNode, "shipId", m_ShipId.ToString());
			XmlHelper.AddAttribute(myNode, "duration", m_duration.ToString());
		}


		public override void DeSerialize(XmlNode myNode)
		{
			base.DeSerialize(myNode);

			if(!XmlHelper.ParseInt(myNode, "shipId", out m_ShipId))
			{
				CDralaviaDebug.Log("Failed to parse shipId as int " + myNode.Attributes.GetNamedItem("shipId").InnerText);
			}

			int duration;
			// Duration keeps its default of 300 when the attribute is missing or is not an int.
			if(XmlHelper.ParseInt(myNode, "duration", out duration))
			{
				m_duration = duration;
			}
		}

		public override void SerializeToSavegame(CSerializedQuestNode serialized)
		{
			base.SerializeToSavegame(serialized);
			// The uid is saved under "s" next to the base trigger state, so OnQuestAdded can check
			// the ship after loading.
			serialized.Add("s", m_shipUID);
		}

	    public override void DeSerializeFromSaveGame(CSerializedQuestNode serialized)
		{
            base.DeSerializeFromSaveGame(serialized);
			this.m_shipUID = serialized["s"].AsInt;
		}
	}
}

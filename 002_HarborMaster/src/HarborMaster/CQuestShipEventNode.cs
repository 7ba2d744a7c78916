/*
 * Turns ship activity reported by the entity manager into a queue of ship records that the quest
 * graph reads one at a time. Initialize subscribes all seven handlers to the manager's events, and
 * OnFinished removes them again. Each handler queues a record only when its event matches the
 * node's configured EventType; otherwise it does nothing. Update pops the oldest queued record on
 * each call and writes its fields to the output contacts, or writes -1 and null when the queue is
 * empty. EventType is stored in the "EventType" XML attribute, written and read as the enum name.
 */
using System;
using System.Collections.Generic;
using EnumExtensions;

namespace HarborMaster
{
	/// <summary>
	/// Fires events on ship activity.
	/// </summary>
    [NodeEditor("Ship Event", "Events/", IsTriggerNode = true)]
	[NodeOutputContact("Location", typeof(CIntContact))]
	[NodeOutputContact("Ship", typeof(CShipContact))]
	[NodeOutputContact("Ship Type", typeof(CIntContact))]
	[NodeOutputContact("Ship UID", typeof(CIntContact))]
	[NodeOutputContact("Ship Size", typeof(CIntContact))]
	[NodeOutputContact("Ship ID", typeof(CIntContact))]
	public class CQuestShipEventNode : CQuestNode
	{
		/// <summary>
		/// Members are stored in XML by name: Serialize writes ToString and DeSerialize parses it
		/// back. Renaming a member therefore changes what saved graphs must contain.
		/// </summary>
		public enum ShipEvent
		{
			Build,
			Unloaded,
			SentToCountry,
			LoadingComplete,
			OnShipWentOffshore,
			RepairingComplete,
			ReachedPier,
		}

		private ShipEvent m_EventType;
		public ShipEvent EventType
		{
			get { return m_EventType; }
			set { m_EventType = value; }
		}

		/// <summary>
		/// First-in, first-out queue of events not yet published: handlers append and Update
		/// removes index 0. Events that arrive between two updates come out on successive updates.
		/// For example, ships A and B built before an update give A, then B, then the -1 defaults.
		/// </summary>
		private List<SShip> m_Ships = new List<SShip>();

		public void OnShipCreated( CEntityShip ship )
		{
			if (ShipEvent.Build == EventType)
			{
				// Build records carry no location, so Location reports (int)NONE for built ships.
				// Every other handler copies the ship's cargo field instead.
				m_Ships.Add( new SShip { location = CRTypes.EWorldLocation.NONE, ship = ship } );

				// Only in achievement containers does queuing also ask the container to update
				// this node.
				if (ParentContainer.IsAchievementContainer)
				{
					ParentContainer.NotifyNodeNeedsUpdate(this);
				}
			}
		}

		public void OnShipUnloaded( CEntityShip ship )
		{
			if (ShipEvent.Unloaded == EventType)
			{
				m_Ships.Add( new SShip { location = ship.cargo, ship = ship } );

				if (ParentContainer.IsAchievementContainer)
				{
					ParentContainer.NotifyNodeNeedsUpdate(this);
				}
			}
		}

		/// <summary>
		/// Initialize binds this handler to the manager's OnShipReadyToEnterHarbor event, and it
		/// matches the SentToCountry event type.
		/// </summary>
		public void OnShipReadyForHarbor( CEntityShip ship )
		{
			if (ShipEvent.SentToCountry == EventType)
			{
				m_Ships.Add( new SShip { location = ship.cargo, ship = ship } );

				if (ParentContainer.IsAchievementContainer)
				{
					ParentContainer.NotifyNodeNeedsUpdate(this);
				}
			}
		}

		public void OnShipLoadingComplete( CEntityShip ship )
		{
			if (ShipEvent.LoadingComplete == EventType)
			{
				m_Ships.Add( new SShip { location = ship.cargo, ship = ship } );

				if (ParentContainer.IsAchievementContainer)
				{
					ParentContainer.NotifyNodeNeedsUpdate(this);
				}
			}
		}

		public void OnShipWentOffshore( CEntityShip ship )
		{
			if (ShipEvent.OnShipWentOffshore == EventType)
			{
				m_Ships.Add( new SShip { location = ship.cargo, ship = ship } );

				if (ParentContainer.IsAchievementContainer)
				{
					ParentContainer.NotifyNodeNeedsUpdate(this);
				}
			}
		}

		public void OnShipRepairComplete( CEntityShip ship )
		{
			if (ShipEvent.RepairingComplete == EventType)
			{
				m_Ships.Add( new SShip { location = ship.cargo, ship = ship } );

				if (ParentContainer.IsAchievementContainer)
				{
					ParentContainer.NotifyNodeNeedsUpdate(this);
				}
			}
		}

		public void OnShipReachedPier( CEntityShip ship )
		{
			if (ShipEvent.ReachedPier == EventType)
			{
				m_Ships.Add( new SShip { location = ship.cargo, ship = ship } );

				if (ParentContainer.IsAchievementContainer)
				{
					ParentContainer.NotifyNodeNeedsUpdate(this);
				}
			}
		}
			
        /// <summary>
        /// Subscribes to every ship event regardless of EventType, because filtering happens inside
        /// each handler. If the manager instance does not exist yet, nothing is subscribed and the
        /// node never queues anything.
        /// </summary>
        public override void Initialize(int id, string name)
        {
            base.Initialize(id, name);

			if (CEntityManager.Instance != null)
			{
				CEntityManager.Instance.OnShipBuilt				  += OnShipCreated;
				CEntityManager.Instance.OnShipReadyToEnterHarbor  += OnShipReadyForHarbor;
				CEntityManager.Instance.OnShipUnloadingComplete   += OnShipUnloaded;
				CEntityManager.Instance.OnShipLoadingComplete     += OnShipLoadingComplete;
				CEntityManager.Instance.OnShipWentOffshore		  += OnShipWentOffshore;
				CEntityManager.Instance.OnShipRepairingComplete   += OnShipRepairComplete;
				CEntityManager.Instance.OnShipReachedPier		  += OnShipReachedPier;
			}
        }
			
		/// <summary>
		/// Unsubscribes with the same method groups used in Initialize, so the handlers stop
		/// queuing once the node finishes.
		/// </summary>
		public override void OnFinished()
		{
			base.OnFinished();

			if (CEntityManager.Instance != null)
			{
				CEntityManager.Instance.OnShipBuilt				  -= OnShipCreated;
				CEntityManager.Instance.OnShipReadyToEnterHarbor  -= OnShipReadyForHarbor;
				CEntityManager.Instance.OnShipUnloadingComplete   -= OnShipUnloaded;
				CEntityManager.Instance.OnShipLoadingComplete     -= OnShipLoadingComplete;
				CEntityManager.Instance.OnShipWentOffshore		  -= OnShipWentOffshore;
				CEntityManager.Instance.OnShipRepairingComplete   -= OnShipRepairComplete;
				CEntityManager.Instance.OnShipReachedPier		  -= OnShipReachedPier;
			}
		}

		public override void DeSerialize (Dralavia.Xml.XmlNode myNode)
		{
			base.DeSerialize (myNode);

			string eventTypeString;
			// A missing attribute falls back to Build.
			if( Dralavia.Xml.XmlHelper.ParseString( myNode, "EventType", out eventTypeString ) )
				EventType = eventTypeString.ToEnum<ShipEvent>();
			else
				EventType = ShipEvent.Build;
		}

		public override void Update()
		{
            base.Update();

			CGenericNodeContactValue<int> ShipId   = GetOutput("Ship ID")   as CGenericNodeContactValue<int>;
			CGenericNodeContactValue<int> Location = GetOutput("Location")  as CGenericNodeContactValue<int>;
			CGenericNodeContactValue<int> Type     = GetOutput("Ship Type") as CGenericNodeContactValue<int>;
			CGenericNodeContactValue<int> Size     = GetOutput("Ship Size") as CGenericNodeContactValue<int>;
			CGenericNodeContactValue<int> UID      = GetOutput("Ship UID")  as CGenericNodeContactValue<int>;
			CShipContact				  Ship     = GetOutput("Ship")	   as CShipContact;

			// Only one record is consumed per Update.
			if (m_Ships.Count > 0)
			{
				SShip ship = m_Ships[0];
				m_Ships.RemoveAt(0);

				// Each output is optional; a contact that is absent or of another type is skipped.
				if (ShipId != null)
					ShipId.Value = ship.ship.DescriptionContainer.Id;
				if (Location != null)
					Location.Value = (int)ship.location;
				if (Type != null)
					Type.Value = (int)ship.ship.shipType;
				if (UID != null)
					UID.Value = ship.ship.uid;
				if (Size != null)
					Size.Value = (int)ship.ship.shipSize;	
				if (Ship != null)
					Ship.Value = ship.ship;
			}
			else
			{
				// -1 and a null ship signal that no event happened this update. Downstream nodes
				// must therefore treat -1 as empty rather than as a real id or type.
				if (ShipId != null)
					ShipId.Value = -1;
				if (Location != null)
					Location.Value = -1;
				if (Type != null)
					Type.Value = -1;
				if (UID != null)
					UID.Value = -1;
				if (Size != null)
					Size.Value = -1;
				if (Ship != null)
					Ship.Value = null;
			}
		}

        #region serialize
        public override void Serialize( Dralavia.Xml.XmlNode myNode, Dictionary<CNodeContact, Dralavia.Xml.XmlElement> serializedContacts, bool useReflection )
        {
            base.Serialize(myNode, serializedContacts, useReflection);

            var eventTypeAttribute = new Dralavia.Xml.XmlAttribute( myNode );
            eventTypeAttribute.Name = "EventType";
            // Written as the enum name, which is what DeSerialize parses.
            eventTypeAttribute.InnerText = EventType.ToString();

            myNode.AddAttribute( eventTypeAttribute );
        }

        #endregion
    }
}

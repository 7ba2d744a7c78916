/*
 * Quest-graph value provider that reads a ship from its input and publishes its description id,
 * type, size, uid and ownership flags on output contacts. Initialize caches the contacts by the
 * names declared in the attributes. Update copies the values anew each tick, so the outputs follow
 * whatever ship is currently connected. With no ship, every int output becomes -1 and every bool
 * output false.
 */
using UnityEngine;
using Dralavia;

namespace HarborMaster
{

	[NodeEditor("Get Ship Info", "Value Provider/")]
	[NodeOutputContactAttribute("Is Quest Ship", typeof(CBoolContact))]
	[NodeOutputContactAttribute("Ship UID", typeof(CIntContact))]
	[NodeOutputContactAttribute("Ship Type", typeof(CIntContact))]
	[NodeOutputContactAttribute("Ship Size", typeof(CIntContact))]
	[NodeOutputContactAttribute("Is Player Ship", typeof(CBoolContact))]
	[NodeInputContactAttribute("Ship", typeof(CShipContact))]
	[NodeOutputContactAttribute("Is Friend Ship", typeof(CBoolContact))]
	[NodeOutputContactAttribute("Ship ID", typeof(CIntContact))]

	public class CGetShipInfoNode : CQuestNode
	{
		private CIntContact m_ShipIdContact;
		private CIntContact m_ShipTypeContact;
		private CIntContact m_ShipSizeContact;
		private CIntContact m_ShipUidContact;
		private CBoolContact m_IsPlayerShipContact;
		private CBoolContact m_IsQuestShipContact;
		private CBoolContact m_IsFriendShipContact;
		private CShipContact m_ShipContact;
			
		
		public override void Initialize(int id, string name)
		{
			base.Initialize(id, name);
			
			m_ShipContact = GetInput("Ship") as CShipContact;
			m_ShipIdContact = GetOutput("Ship ID") as CIntContact;
			m_ShipTypeContact = GetOutput("Ship Type") as CIntContact;
			m_ShipSizeContact = GetOutput("Ship Size") as CIntContact;
			m_ShipUidContact = GetOutput("Ship UID") as CIntContact;
			m_IsPlayerShipContact = GetOutput("Is Player Ship") as CBoolContact;
			m_IsQuestShipContact = GetOutput("Is Quest Ship") as CBoolContact;
			m_IsFriendShipContact = GetOutput("Is Friend Ship") as CBoolContact;
		}
		

		public override void Update()
		{
			base.Update();
			
			if (m_ShipContact.Value != null)
			{
				CEntityShip ship = m_ShipContact.Value;

				// Ship ID is the description id shared by all ships of a kind, while Ship UID
				// identifies this one ship instance.
				m_ShipIdContact.Value = ship.DescriptionContainer.Id;
				// The type and size enums are sent as ints so they fit int contacts.
				m_ShipTypeContact.Value = (int)ship.shipType;
				m_ShipUidContact.Value = ship.uid;
				m_ShipSizeContact.Value = (int)ship.shipSize;
				m_IsPlayerShipContact.Value = ship.IsOwnerLocalPlayer();
				m_IsQuestShipContact.Value = ship.IsQuestShip();
				m_IsFriendShipContact.Value = ship.IsOwnerOtherPlayer();
			}
			else
			{
				// -1 is the no-ship marker for all int outputs.
				m_ShipIdContact.Value = -1;
				m_ShipTypeContact.Value = -1;
				m_ShipUidContact.Value = -1;
				m_ShipSizeContact.Value = -1;
				m_IsPlayerShipContact.Value = false;
				m_IsQuestShipContact.Value = false;
				m_IsFriendShipContact.Value = false;
			}
		}
	}
}

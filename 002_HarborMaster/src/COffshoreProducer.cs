/*
 * A producer attached to a ship that models a voyage to m_destination. When production starts, it
 * may send a ship-transfer message to the game service, depending on whether the ship belongs to
 * another player or is headed for one. When the producer is claimed, the ship carries the
 * destination as cargo and is made ready to enter the harbor. The destination is saved in
 * userdata2 of the serialized producer.
 */
using System;
using UnityEngine;
using HarborMaster;

public class COffshoreProducer : CRProducerBase
{
	private CRTypes.EWorldLocation m_destination = CRTypes.EWorldLocation.NONE;
	
	public COffshoreProducer()
	{
	}
	
	protected override void OnInit()
	{
		// These flags are set before base.OnInit runs: claim without user action, no progress bar,
		// and an inactive start.
		m_bAutoClaim = true;
		m_bUseProgressBar = false;
		m_startMode = EStartMode.INACTIVE;
		
		base.OnInit();
	}
	
	public CEntityShip ship
	{
		get
		{
			// Returns null when the owner is not a CEntityShip. The other methods dereference it
			// without checking, so this producer only works on ships.
			return m_Owner as CEntityShip;
		}
	}
	
	public CRTypes.EWorldLocation destination
	{
		get
		{
			return m_destination;
		}
		set
		{
			m_destination = value;
		}
	}
	
	protected override void OnStarted()
	{
		base.OnStarted();
		
		// A ship owned by another player is sent back as RETURNING, with its start time and
		// duration taken from its CTimeLimitedVisitProducer, which it must have. A ship bound for
		// another player is announced as SENDING, starting now with this producer's own duration.
		if (ship.IsOwnerOtherPlayer())
		{
			CSerializedShipTransferMessage message = new CSerializedShipTransferMessage();
			message.type = CSerializedShipTransferMessage.EMessageType.RETURNING;
			message.senderPortalId = CUserInfoManager.Instance.userId;
			message.receiverPortalId = ship.ownerPortalId;
			message.shipOwnerPortalId = ship.ownerPortalId;
			message.shipState = CSerializedShipTransferMessage.ETransferShipState.CLEARED;
			message.shipUID = ship.transferedLocalUID;
			CTimeLimitedVisitProducer p = ship.GetProducer<CTimeLimitedVisitProducer>();
			message.startTime = p.ProductionBegin;
			message.travelDuration = p.TimeSpan;
			
			CGameServiceManager.Instance.SyncShipTransferMessage(message);
		}
		else if (ship.IsReceiverOtherPlayer())
		{
			CSerializedShipTransferMessage message = new CSerializedShipTransferMessage();
			message.type = CSerializedShipTransferMessage.EMessageType.SENDING;
			message.senderPortalId = CUserInfoManager.Instance.userId;
			message.receiverPortalId = ship.receiverPortalId;
			
			message.shipOwnerPortalId = CUserInfoManager.Instance.userId;
			message.shipUID = ship.uid;
			
			message.startTime = SRDateTime.Now();
			message.travelDuration = TimeSpan;
			message.shipDescId = ship.DescriptionContainer.ShipDescription.GetId();
			
			CGameServiceManager.Instance.SyncShipTransferMessage(message);
		}
        
		// Only the local player's own ships, when not sent to another player, mark a country
		// destination as traveled.
		if (ship.IsOwnerLocalPlayer() && !ship.IsReceiverOtherPlayer() && CRTypes.IsLocationACountry(m_destination))
		{
			CWorldManager.Instance.SetLocationTraveled(m_destination);
		}
	}
	
	protected override void OnClaim()
	{
		base.OnClaim();
		
		ship.cargo = m_destination;
        
		if (ship.IsOwnerLocalPlayer())
		{
			// Only the local owner's travel count goes up, so ships owned by other players are not
			// counted.
			ship.numTravelsDone += 1;
		}
        
		ship.MakeReadyToEnterHarbor();
		
		CAudioManager.Instance.Play("sfx_gui_radar_info");
		
		string name = CSingleton<CDralaviaLocaManager>.GetInstance().Get(ship.DescriptionContainer.ShipDescription.m_LocaId);
		CSingleton<CDralaviaLocaManager>.GetInstance().Get(10032, name);
    }
	
	public override CSerializedProducer Serialize()
	{
		CSerializedProducer data = base.Serialize();
		// The enum is stored as its int value and cast back in OnDeSerialize, so reordering
		// EWorldLocation without explicit values would change the meaning of saved data.
		data.userdata2 = (int)m_destination;
		return data;
	}
	
	public override void OnDeSerialize(CSerializedProducer _serialData)
	{
		base.OnDeSerialize(_serialData);
		m_destination = (CRTypes.EWorldLocation)_serialData.userdata2;
	}
	
	public override string ToStringDetailed()
	{
		return base.ToStringDetailed() + " Dest:" + m_destination;
	}
}

/*
 * A foreign-harbor producer owned by a ship. It shows the friend action button when ready and
 * plays a sound when it starts. It keeps the "repair" particle on the ship only while RUNNING. The
 * ship property returns null if the owner is not a ship.
 */
using HarborMaster;
public class CForeignShipHelpProducer : CForeignHarborProducer 
{
	protected override void OnInit ()
	{
		base.OnInit ();

		this.SetReadyForProductionButton ("friendAction", "OverheadUI/OverheadButtonFriendAction");
	}

	protected override void OnStarted ()
	{
		base.OnStarted ();
		CAudioManager.Instance.Play ("sfx_ing_ship_wrecking_start");
	}

	protected override void OnStateChanged (CRProducerBase.EState _stateLeft, CRProducerBase.EState _stateEntered)
	{
		base.OnStateChanged (_stateLeft, _stateEntered);
		switch (_stateLeft) {
		case CRProducerBase.EState.RUNNING:
			ship.Visual.RemoveParticle ("repair");
			break;
		}

		switch (_stateEntered) {
		case CRProducerBase.EState.RUNNING:
			ship.Visual.AddParticle ("repair", "Effects/Reparatur", CVisual.EAttachPosition.PARTICLE_POSITION);
			break;
		}
	}

	public CEntityShip ship {
		get {
			return m_Owner as CEntityShip;
		}
	}
}

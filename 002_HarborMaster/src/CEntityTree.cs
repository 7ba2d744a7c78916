/// <summary>
/// Adds feedback for excavation producers, local or foreign. The "sfx_ing_prod_terrain_wood" sound
/// plays when one starts, and the "holzabbau" particle is attached when it enters RUNNING and
/// removed when it leaves that state. Other producers get only the base behavior.
/// </summary>
public class CEntityTree : HarborMaster.CEntityExacavatable
{
	internal override void OnProducerStarted (CRProducerBase aProducer)
	{
		base.OnProducerStarted (aProducer);

		if (aProducer is CExcavationProducer || aProducer is CForeignExcavationProducer) {
			CAudioManager.Instance.Play ("sfx_ing_prod_terrain_wood");
		}
	}

	internal override void OnProducerStateChanged (CRProducerBase aProducer, CRProducerBase.EState _stateLeft, CRProducerBase.EState _stateEntered)
	{
		base.OnProducerStateChanged (aProducer, _stateLeft, _stateEntered);

		if (aProducer is CExcavationProducer || aProducer is CForeignExcavationProducer) {
			switch (_stateLeft) {
				case CRProducerBase.EState.RUNNING:
					Visual.RemoveParticle ("holzabbau");
					break;
			}

			switch (_stateEntered) {
				case CRProducerBase.EState.RUNNING:
					Visual.AddParticle ("holzabbau", "Effects/Holzabbau", CVisual.EAttachPosition.PARTICLE_POSITION);
					break;
			}
		}
	}
}

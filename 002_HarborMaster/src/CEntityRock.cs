/// <summary>
/// Rock entity which can be excavated.
/// </summary>
public class CEntityRock : HarborMaster.CEntityExacavatable
{
    /// <summary>
    /// Plays the stone excavation sound when an own or foreign excavation producer starts; other
    /// producers get only the base handling.
    /// </summary>
    internal override void OnProducerStarted(CRProducerBase aProducer)
    {
        base.OnProducerStarted(aProducer);
        if (aProducer is CExcavationProducer || aProducer is CForeignExcavationProducer)
        {
            CAudioManager.Instance.Play("sfx_ing_prod_terrain_stone");
        }
    }
    internal override void OnProducerStateChanged(CRProducerBase aProducer, CRProducerBase.EState _stateLeft, CRProducerBase.EState _stateEntered)
    {
        base.OnProducerStateChanged(aProducer, _stateLeft, _stateEntered);
        if (aProducer is CExcavationProducer || aProducer is CForeignExcavationProducer)
        {
            // The effect is removed on leaving RUNNING and added on entering it, so it shows only
            // while excavation runs; handling the left state first keeps the effect after a
            // RUNNING-to-RUNNING change.
            switch (_stateLeft)
            {
                case CRProducerBase.EState.RUNNING:
                    Visual.RemoveParticle("steinabbau");
                    break;
            }

            switch (_stateEntered)
            {
                case CRProducerBase.EState.RUNNING:
                    // This key must match the one removed above, or the effect would stay after
                    // excavation stops.
                    Visual.AddParticle("steinabbau", "Effects/Steinabbau", CVisual.EAttachPosition.PARTICLE_POSITION);
                    break;
            }
        }
    }
}

/// <summary>
/// A foreign-harbor producer that removes its owner entity from the entity manager as soon as it
/// enters the CLAIMED state.
/// </summary>
internal class CForeignExcavationProducer : CForeignHarborProducer
{
    protected override void OnStateChanged(CRProducerBase.EState _stateLeft, CRProducerBase.EState _stateEntered)
    {
        switch (_stateEntered)
        {
            case CRProducerBase.EState.CLAIMED:
                CEntityManager.Instance.RemoveEntity(this.m_Owner);
                break;
        }
    }
}

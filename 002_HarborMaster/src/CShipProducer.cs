/*
 * A producer owned by a dry dock that claims its result automatically and shows a progress bar. It
 * also keeps a ship id, which is saved in userdata2 and restored on load.
 */
using HarborMaster;

public class CShipProducer : CRProducerBase
{
	/// <summary>
	/// Stays -1 until a ship id is assigned.
	/// </summary>
	private int m_shipId = -1;

	public CEntityDryDock dryDock
	{
		get
		{
			// Null when the owner is not a dry dock.
			return this.m_Owner as CEntityDryDock;
		}
	}

	protected override void OnInit()
	{
		this.m_bAutoClaim = true;
		this.m_bUseProgressBar = true;
		base.OnInit();
	}

	public int shipId
	{
		get
		{
			return this.m_shipId;
		}
		set
		{
			this.m_shipId = value;
		}
	}

	protected override void OnClaim()
	{
		base.OnClaim();
	}

	public override HarborMaster.CSerializedProducer Serialize()
	{
		HarborMaster.CSerializedProducer cSerializedProducer = base.Serialize();
		cSerializedProducer.userdata2 = this.m_shipId;
		return cSerializedProducer;
	}

	public override void OnDeSerialize(HarborMaster.CSerializedProducer _serialData)
	{
		base.OnDeSerialize(_serialData);
		this.m_shipId = (int)_serialData.userdata2;
	}
}

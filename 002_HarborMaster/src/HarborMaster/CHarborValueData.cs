/*
 * Pairs a harbor value type with a float amount and offers rounded integer views of the amount.
 */
using UnityEngine;

namespace HarborMaster
{
	public class CHarborValueData
	{
		public CRTypes.EHarborValue type = CRTypes.EHarborValue.NONE;

		public float amount;

		public CHarborValueData()
		{
		}

		public CHarborValueData(CRTypes.EHarborValue _type, float _amount)
		{
			this.type = _type;
			this.amount = _amount;
		}

		public int AmountAsPercent()
		{
			// Treats the amount as a fraction, so 0.35 becomes 35.
			return Mathf.RoundToInt(100f * this.amount);
		}

		public int AmountAsInt()
		{
			return Mathf.RoundToInt(this.amount);
		}

		public CHarborValueData Clone()
		{
			return new CHarborValueData {
				type = this.type,
				amount = this.amount
			};
		}
	}
}

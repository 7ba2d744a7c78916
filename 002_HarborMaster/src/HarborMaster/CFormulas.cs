/*
 * Converts remaining upgrade seconds or an energy amount into an instant-completion cost. The
 * upgrade formulas use piecewise rates whose branches meet at the one-hour and one-day boundaries.
 */
using UnityEngine;

namespace HarborMaster
{
	public static class CFormulas
	{
		public static int GetUpgradeInstantRCValue(int _seconds)
		{
			float hours = (float)_seconds / 60f / 60f;
			// Zero costs nothing. Negative input falls into the next branch, where the clamp
			// raises it to 1.
			if (_seconds == 0)
			{
				return 0;
			}
			if (_seconds <= 3600)
			{
				// Two per hour with a floor of 1: 600 seconds gives 0.33, which is raised to 1,
				// and 3600 seconds gives 2.
				float rcValue = hours * 2f;
				return Mathf.RoundToInt(Mathf.Clamp(rcValue, 1f, float.MaxValue));
			}
			if (_seconds > 3600 && _seconds <= 86400)
			{
				// Continues at two per hour from the 2 reached at one hour: 5400 seconds is 1.5
				// hours and gives 3, and 86400 seconds gives 48.
				float rcValue = 2f + (hours - 1f) * 2f;
				return Mathf.RoundToInt(Mathf.Clamp(rcValue, 1f, float.MaxValue));
			}
			// Past one day the rate drops to one per hour from the 48 reached at 24 hours, so
			// 90000 seconds (25 hours) costs 49.
			float oneDayValue = 2f + 46f;
			float totalValue = oneDayValue + (hours - 24f) * 1f;
			return Mathf.RoundToInt(Mathf.Clamp(totalValue, 1f, float.MaxValue));
		}

		public static int GetUpgradeInstantRCValue_old(float _time)
		{
			if (_time == 0f)
			{
				return 0;
			}
			if (_time > 0f && _time <= 60f)
			{
				return 1;
			}
			if (_time > 60f && _time <= 3600f)
			{
				float factor = 0.2f;
				// At 3600 seconds this reaches 4, the same value the next branch starts from.
				return Mathf.RoundToInt(0.0053672316f * factor * (_time - 60f) + factor);
			}
			if (_time > 3600f && _time <= 86400f)
			{
				float factor = 0.2f;
				return Mathf.RoundToInt(0.0028985508f * factor * (_time - 3600f) + 20f * factor);
			}
			float dayFactor = 0.2f;
			return Mathf.RoundToInt(0.0014274692f * dayFactor * (_time - 86400f) + 260f * dayFactor);
		}

		public static int GetBuyEnergyInstantRCValue(int _energy)
		{
			if (_energy == 0)
			{
				return 0;
			}
			// The division is done on integers before the cast, so 10 energy gives 3 + 1 = 4 and 2
			// energy gives 0 + 1 = 1.
			int rcValue = Mathf.RoundToInt((float)(_energy / 3)) + 1;
			return rcValue;
		}
	}
}

/*
 * An immutable inclusive integer range that can be parsed from and written to "min;max" text and
 * can draw a uniform random value. ZERO and ONE are shared single-value ranges.
 */
namespace Dralavia.Utils
{
	public class IntRange
	{
		private int minValue;
		private int maxInclusiveValue;
		private int randomValue = int.MinValue;

		public static readonly IntRange ZERO = new IntRange(0, 0);
		public static readonly IntRange ONE = new IntRange(1, 1);

		public IntRange(int aMin, int aMaxInclusive)
		{
			CDralaviaDebug.Assert(aMin <= aMaxInclusive);

			this.minValue = aMin;
			this.maxInclusiveValue = aMaxInclusive;
		}

		static public IntRange Parse(string aStringValue)
		{
			int min, max;

			// For example, "3;7" gives min 3 and max 7, and "5" gives 5..5. A part that is not an
			// integer raises an exception wrapping the original error.
			string[] stringParts = aStringValue.Split(new char[] { ';' });

			try
			{
				min = int.Parse(stringParts[0]);
				max = min; // default value

				if (stringParts.Length > 1)
				{
					max = int.Parse(stringParts[1]);
				}
			}
			catch (System.Exception ex)
			{
				throw new System.Exception("Could not parse " + aStringValue + " as IntRange!", ex);
			}

			return new IntRange(min, max);
		}

		public string ToParseableString()
		{
			return minValue.ToString() + ";" + maxInclusiveValue.ToString();
		}

		public int min
		{
			get { return this.minValue; }
		}

		public int maxInclusive
		{
			get { return this.maxInclusiveValue; }
		}

		public int GetRandomValue()
		{
			// Unity's integer Random.Range excludes its upper bound, hence the +1. For example,
			// 3..7 calls Range(3, 8) and yields a value from 3 to 7.
			return UnityEngine.Random.Range(this.minValue, this.maxInclusiveValue + 1);
		}

		public string ToString()
		{
			return "(" + this.minValue + " " + this.maxInclusiveValue + ")";
		}
	}
}

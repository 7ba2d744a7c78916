/*
 * Bit operations on enum-like values: each method converts both operands with Convert.ToInt32,
 * combines them bitwise and, except HasFlag, boxes the result back to T.
 */
using System;
using System.Runtime.CompilerServices;

namespace HarborMaster
{
	public static class FlagExtensions
	{
		public static bool HasFlag<T>(this T e, T flag) where T : struct, IConvertible, IComparable, IFormattable
		{
			// True when any bit of flag is set in e, not only when all are. For example, e = 5 and
			// flag = 6 gives 5 & 6 = 4, so the result is true, while flag 0 always gives false.
			return (Convert.ToInt32((object)e) & Convert.ToInt32((object)flag)) != 0;
		}

		public static T SetFlag<T>(this T e, T flag) where T : struct, IConvertible, IComparable, IFormattable
		{
			return (T)(object)(Convert.ToInt32((object)e) | Convert.ToInt32((object)flag));
		}

		public static T ClearFlag<T>(this T e, T flag) where T : struct, IConvertible, IComparable, IFormattable
		{
			return (T)(object)(Convert.ToInt32((object)e) & ~Convert.ToInt32((object)flag));
		}

		public static T ApplyMask<T>(this T e, T mask) where T : struct, IConvertible, IComparable, IFormattable
		{
			return (T)(object)(Convert.ToInt32((object)e) & Convert.ToInt32((object)mask));
		}
	}
}

/*
 * FirstPositive returns the first value above zero and throws when there is none. MaxOrNull gives
 * null for an empty sequence instead of throwing.
 */
using System.Collections.Generic;
using System.Linq;

namespace RentaRel.archITekt.Sdo.Core.Utils
{
	public static class MathUtils
	{
		public static double FirstPositive(params double[] values) =>
			values.First(i => i > 0);

		public static int? MaxOrNull(this IEnumerable<int> values) =>
			values.Cast<int?>().Max();
	}
}

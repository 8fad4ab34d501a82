using System;

namespace RentaRel.archITekt.Sdo.Core.Utils
{
	internal static class LevenshteinDistance
	{
		/// <summary>
		/// Two-row edit distance, memory O(min(n,m)); e.g. "kitten" to "sitting" gives 3.
		/// </summary>
		public static int Compute(string left, string right)
		{
			if (left == null || right == null)
			{
				throw new ArgumentException("Strings must not be null");
			}

			var n = left.Length;
			var m = right.Length;

			// An empty side costs one insertion per character of the other.
			if (n == 0)
			{
				return m;
			}

			if (m == 0)
			{
				return n;
			}

			// The shorter string becomes left, since the arrays are sized by its length.
			if (n > m)
			{
				// swap the input strings to consume less memory
				(left, right) = (right, left);
				n = m;
				m = right.Length;
			}

			var p = new int[n + 1]; //'previous' cost array, horizontally
			var d = new int[n + 1]; // cost array, horizontally

			// indexes into strings left and right
			var i = 0;
			var j = 0;

			for (i = 0; i <= n; ++i)
			{
				p[i] = i;
			}


			for (j = 1; j <= m; ++j)
			{
				var t_j1 = right[j - 1];
				d[0] = j;

				for (i = 1; i <= n; i++)
				{
					var cost = left[i - 1] == t_j1 ? 0 : 1;
					// minimum of cell to the left+1, to the top+1, diagonally left and up +cost				
					d[i] = Math.Min(Math.Min(d[i - 1] + 1, p[i] + 1), p[i - 1] + cost);
				}

				// copy current distance counts to 'previous row' distance counts
				var tmpPointerForPSwapIdx = p;
				p = d;
				d = tmpPointerForPSwapIdx;
			}

			// our last action in the above loop was to switch d and p, so p now 
			// actually has the most recent cost counts

			// this will return the last element in the 'previous row' array
			return p[n];
		}
	}
}

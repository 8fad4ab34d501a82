/*
 * Turns a search value into a LIKE restriction: a value ending in '*' becomes a prefix match once
 * its '*' characters are trimmed, but only if at least three characters remain; every other value
 * is matched exactly.
 */
using NHibernate.Criterion;

namespace Vip.DataAccess.Utils
{
   internal static class LikeSearchHelper
   {
      private const char JOKER_CHAR = '*';
      private const int MIN_LENGTH_FOR_LIKE_SEARCH = 3;

      internal static SimpleExpression GetLikeExpression(string a_propertyName, string a_value)
      {
         // Examples: "Smi*" trims to "Smi", length 3, giving LIKE 'Smi%'. "Sm*" trims to "Sm",
         // length 2, so it falls back to an exact match on "Sm". "*abc" does not end in '*', so it
         // is matched exactly as "abc".
         MatchMode searchMode = (a_value.EndsWith(JOKER_CHAR.ToString(), System.StringComparison.Ordinal) &&
                                 a_value.Trim(JOKER_CHAR).Length >= MIN_LENGTH_FOR_LIKE_SEARCH)
            ? MatchMode.Start
            : MatchMode.Exact;
         // Trim removes '*' from both ends in either mode, so the joker never reaches the database
         // as a literal.
         return Restrictions.Like(a_propertyName, a_value.Trim(JOKER_CHAR), searchMode);
      }
   }
}

/*
 * Turns a search value into an NHibernate LIKE restriction, where a trailing '*' asks for a prefix
 * match.
 */
using NHibernate.Criterion;

namespace Attribute.DataAccess.Utils
{
    internal class LikeSearchHelper
    {
        #region Fields

        private const char JOKER_CHAR = '*';
        private const int MIN_LENGTH_FOR_LIKE_SEARCH = 3;

        #endregion

        #region Constructor

        /// <summary>
        /// A private constructor prevents instances; every member is static.
        /// </summary>
        private LikeSearchHelper()
        {
        }

        #endregion

        #region Methods

        internal static SimpleExpression GetLikeExpression(string a_propertyName, string a_value)
        {
            // "abc*" trims to "abc", which has length 3, so it uses MatchMode.Start (LIKE 'abc%').
            // "ab*" is too short and matches "ab" exactly. Trim removes '*' from both ends.
            var l_matchMode = a_value.EndsWith(JOKER_CHAR.ToString(), System.StringComparison.Ordinal) &&
                              a_value.Trim(JOKER_CHAR).Length >= MIN_LENGTH_FOR_LIKE_SEARCH
                ? MatchMode.Start
                : MatchMode.Exact;
            return Restrictions.Like(a_propertyName, a_value.Trim(JOKER_CHAR), l_matchMode);
        }
        #endregion
    }
}

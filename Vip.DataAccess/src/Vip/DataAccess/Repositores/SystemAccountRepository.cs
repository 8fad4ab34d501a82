/*
 * Finds SystemAccount entities through a paged, filtered search that also reports the total match
 * count, plus single lookups by Name or SystemName. The search builds its filters twice through
 * buildCriteria: once with ordering for the rows, and once without ordering for a row-count query.
 * Text filters go through LikeSearchHelper. The search always hides accounts flagged IsRemoved,
 * but the single lookups do not apply that flag.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using RentaRel.Framework.Data.Entities.NHibernate5;
using NHibernate;
using NHibernate.Criterion;
using Vip.DataAccess.Utils;
using Vip.DomainModel.Account;
using Vip.DomainModel.IRepositores;
using RentaRel.Framework.Data;

namespace Vip.DataAccess.Repositores
{
    public class SystemAccountRepository : ISystemAccountRepository
    {
        #region ISystemAccountRepository Members

        public IList<SystemAccount> FindSystemAccountsByParameters(string a_name,
                                                                   string a_systemName,
                                                                   string a_contactFirstName,
                                                                   string a_contactSurname,
                                                                   int? a_start,
                                                                   int? a_records,
                                                                   string a_strOrderBy,
                                                                   bool? a_bAscending,
                                                                   out int a_allItemCount)
        {
            var criteria = buildCriteria(a_name,
                                         a_systemName,
                                         a_contactFirstName,
                                         a_contactSurname,
                                         a_strOrderBy,
                                         a_bAscending);

            // Same filters without ordering, projected to a row count. It is a separate criteria
            // so that paging set later on the row query cannot limit the count.
            var countCriteria = buildCriteria(a_name,
                                              a_systemName,
                                              a_contactFirstName,
                                              a_contactSurname,
                                              null,
                                              null)
                .SetProjection(Projections.RowCount());

            // The total counts every matching, non-removed account, not just the returned page.
            a_allItemCount = countCriteria.UniqueResult<int>();

            // Both bounds are needed for paging. If either is null, every matching account is
            // returned.
            if (a_start.HasValue && a_records.HasValue)
            {
                criteria.SetFirstResult(a_start.Value);
                criteria.SetMaxResults(a_records.Value);
            }

            return criteria.List<SystemAccount>();
        }

        /// <summary>
        /// Exact match on Name, returning the first matching account or null. Accounts flagged
        /// IsRemoved are not excluded here.
        /// </summary>
        public SystemAccount GetByName(string a_name)
        {
            var criteria = DataContext.Current().Session().CreateCriteria(typeof (SystemAccount), "Account");
            criteria.Add(Restrictions.Eq("Name", a_name));

            return criteria.List<SystemAccount>().FirstOrDefault();
        }

        /// <summary>
        /// Same pattern as GetByName, but on SystemName, and removed accounts are again included.
        /// </summary>
        public SystemAccount GetBySystemName(string a_systemName)
        {
            var criteria = DataContext.Current().Session().CreateCriteria(typeof (SystemAccount), "Account");
            criteria.Add(Restrictions.Eq("SystemName", a_systemName));

            return criteria.List<SystemAccount>().FirstOrDefault();
        }

        #endregion

        #region Private methods

        private static ICriteria buildCriteria(string a_name,
                                               string a_systemName,
                                               string a_contactFirstName,
                                               string a_contactSurname,
                                               string a_strOrderBy,
                                               bool? a_bAscending)
        {
            // Every filter below is optional, and a null or empty string skips it.
            var criteria = DataContext.Current().Session().CreateCriteria(typeof (SystemAccount), "Account");
            if (!String.IsNullOrEmpty(a_name))
            {
                criteria.Add(LikeSearchHelper.GetLikeExpression("Name", a_name));
            }

            if (!String.IsNullOrEmpty(a_systemName))
            {
                criteria.Add(LikeSearchHelper.GetLikeExpression("SystemName", a_systemName));
            }

            if (!String.IsNullOrEmpty(a_contactFirstName))
            {
                // ContactPerson.FirstName and ContactPerson.Surname are dotted property paths into
                // the account's ContactPerson.
                criteria.Add(LikeSearchHelper.GetLikeExpression("ContactPerson.FirstName", a_contactFirstName));
            }

            if (!String.IsNullOrEmpty(a_contactSurname))
            {
                criteria.Add(LikeSearchHelper.GetLikeExpression("ContactPerson.Surname", a_contactSurname));
            }

            // Added unconditionally, so both the row query and the count leave out removed
            // accounts.
            criteria.Add(Restrictions.Eq("IsRemoved", false));

            if (!String.IsNullOrEmpty(a_strOrderBy))
            {
                // Ascending unless a_bAscending is explicitly false.
                criteria.AddOrder(new Order(a_strOrderBy, a_bAscending.HasValue ? a_bAscending.Value : true));
            }

            return criteria;
        }

        #endregion
    }
}

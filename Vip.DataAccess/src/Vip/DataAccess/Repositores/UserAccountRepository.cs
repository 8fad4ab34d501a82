/*
 * Finds UserAccount entities through a paged multi-filter search and through single lookups on
 * Name, PrimaryId or SecondaryId. Unlike the other searches in these repositories,
 * FindUserAccountsByParameters runs a single query. It then removes duplicate accounts in memory,
 * counts them and pages the list in memory, so there is no separate count query. Name and address
 * filters go through LikeSearchHelper and identifiers use exact equality. Removed accounts are
 * left out of the search but not out of the single lookups.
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
    public class UserAccountRepository : IUserAccountRepository
    {
        #region IUserAccountRepository Members

        public IList<UserAccount> FindUserAccountsByParameters(string a_name,
                                                               string a_surname,
                                                               string a_firstName,
                                                               string a_primaryIdent,
                                                               string a_secondaryIdent,
                                                               string a_city,
                                                               string a_zipCode,
                                                               string a_street,
                                                               string a_streetNo,
                                                               int[] a_applications,
                                                               int? a_accountId,
                                                               int? a_start,
                                                               int? a_records,
                                                               string a_strOrderBy,
                                                               bool? a_bAscending,
                                                               out int a_allItemCount)
        {
            var criteria = BuildCriteria(a_name,
                                         a_surname,
                                         a_firstName,
                                         a_primaryIdent,
                                         a_secondaryIdent,
                                         a_city,
                                         a_zipCode,
                                         a_street,
                                         a_streetNo,
                                         a_applications,
                                         a_accountId,
                                         a_strOrderBy,
                                         a_bAscending);

            // The join to Applications can return one row per matching application for the same
            // account, and Distinct collapses these. For example, a_applications {1, 2} with an
            // account in both yields two rows but one list entry, so the count and the pages are
            // over distinct accounts.
            var list = criteria.List<UserAccount>().Distinct().ToList();

            // The total is the number of distinct accounts before paging.
            a_allItemCount = list.Count();

            // Paging happens in memory after every match has been loaded. If either bound is null,
            // the whole list is returned.
            if (a_start.HasValue && a_records.HasValue)
            {
                return list.Skip(a_start.Value).Take(a_records.Value).ToList();
            }

            return list;
        }

        private static ICriteria BuildCriteria(string a_name,
                                               string a_surname,
                                               string a_firstName,
                                               string a_primaryIdent,
                                               string a_secondaryIdent,
                                               string a_city,
                                               string a_zipCode,
                                               string a_street,
                                               string a_streetNo,
                                               int[] a_applications,
                                               int? a_accountId,
                                               string a_strOrderBy,
                                               bool? a_bAscending)
        {
            var criteria = DataContext.Current().Session().CreateCriteria(typeof(UserAccount));

            if (!String.IsNullOrEmpty(a_name))
                criteria.Add(LikeSearchHelper.GetLikeExpression("Name", a_name));

            if (!String.IsNullOrEmpty(a_surname))
                criteria.Add(LikeSearchHelper.GetLikeExpression("Surname", a_surname));

            if (!String.IsNullOrEmpty(a_firstName))
                criteria.Add(LikeSearchHelper.GetLikeExpression("FirstName", a_firstName));


            if (!String.IsNullOrEmpty(a_city))
                criteria.Add(LikeSearchHelper.GetLikeExpression("Address.City", a_city));

            if (!String.IsNullOrEmpty(a_zipCode))
                criteria.Add(LikeSearchHelper.GetLikeExpression("Address.ZipCode", a_zipCode));

            if (!String.IsNullOrEmpty(a_street))
                criteria.Add(LikeSearchHelper.GetLikeExpression("Address.Street", a_street));

            if (!String.IsNullOrEmpty(a_streetNo))
                criteria.Add(LikeSearchHelper.GetLikeExpression("Address.StreetNo", a_streetNo));


            // Primary and secondary identifiers use exact equality, unlike the name and address
            // filters.
            if (!String.IsNullOrEmpty(a_primaryIdent))
                criteria.Add(Restrictions.Eq("PrimaryId", a_primaryIdent));

            if (!String.IsNullOrEmpty(a_secondaryIdent))
                criteria.Add(Restrictions.Eq("SecondaryId", a_secondaryIdent));

            // The sort is applied in SQL, and Distinct keeps the first occurrence of each account,
            // so the order carries into the list.
            if (!String.IsNullOrEmpty(a_strOrderBy))
            {
                criteria.AddOrder(new Order(a_strOrderBy, a_bAscending.HasValue ? a_bAscending.Value : true));
            }

            // Removed accounts never appear in the search results or the count.
            criteria.Add(Restrictions.Eq("IsRemoved", false));

            if (a_applications != null && a_applications.Length != 0)
            {
                // Sub-criteria on the Applications collection that keeps accounts with at least
                // one application whose Id is in the list. A null or empty array skips the join
                // entirely.
                criteria.CreateCriteria("Applications").Add(Restrictions.In("Id", a_applications));
            }

            if (a_accountId.HasValue)
            {
                // Keeps a user when one of their profiles (prof_acc_id = this_.ACCUSR_ID) is
                // linked through Profile2UnitProfile2Unit to the same p2u_uv_id and p2u_uhv_id as
                // a profile of account a_accountId, and both profiles share the same prof_app_id.
                string qu = string.Format(@"0 < (Select count(*) from RoleModuleProfile profile inner join Profile2UnitProfile2Unit 
                     p2u on profile.prof_id = p2u.p2u_pv_id inner join Profile2UnitProfile2Unit p2uAccount 
                     on p2u.p2u_uv_id = p2uAccount.p2u_uv_id and p2u.p2u_uhv_id = p2uAccount.p2u_uhv_id inner join RoleModuleProfile profileAccount
                     on p2uAccount.p2u_pv_id = profileAccount.prof_id and profile.prof_app_id = profileAccount.prof_app_id 
                     where profile.prof_acc_id = this_.ACCUSR_ID and profileAccount.prof_acc_id = {0} )", a_accountId);

                criteria.Add(Expression.Sql(qu));
            }

            return criteria;
        }

        /// <summary>
        /// Exact Name lookup returning the first match or null. Removed accounts are included.
        /// </summary>
        public UserAccount GetByName(string a_loginName)
        {
            var criteria = DataContext.Current().Session().CreateCriteria(typeof (UserAccount), "Account");
            criteria.Add(Restrictions.Eq("Name", a_loginName));

            return criteria.List<UserAccount>().FirstOrDefault();
        }

        /// <summary>
        /// Same pattern as GetByName, here on PrimaryId and below on SecondaryId.
        /// </summary>
        public UserAccount GetByPrimaryId(string a_primaryId)
        {
            var criteria = DataContext.Current().Session().CreateCriteria(typeof (UserAccount), "Account");
            criteria.Add(Restrictions.Eq("PrimaryId", a_primaryId));

            return criteria.List<UserAccount>().FirstOrDefault();
        }

        public UserAccount GetBySecondaryId(string a_secondaryId)
        {
            var criteria = DataContext.Current().Session().CreateCriteria(typeof (UserAccount), "Account");
            criteria.Add(Restrictions.Eq("SecondaryId", a_secondaryId));

            return criteria.List<UserAccount>().FirstOrDefault();
        }

        #endregion
    }
}

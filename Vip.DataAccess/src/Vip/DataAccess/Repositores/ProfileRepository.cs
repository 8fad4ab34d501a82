namespace Vip.DataAccess.Repositores
{
    using System;
    using System.Collections;
    using System.Collections.Generic;
    using System.Linq;

    using NHibernate;
    using NHibernate.Criterion;
    
    using Vip.DataAccess.Utils;
    using Vip.DomainModel.IRepositores;
    using Vip.DomainModel.Role;

    using RentaRel.Framework.Data;
    using RentaRel.Framework.Data.Entities.NHibernate5;

    using RentaRel.Framework.Environment;

    /// <summary>
    /// The profile repository.
    /// </summary>
    public class ProfileRepository : IProfileRepository
    {
        #region Public Methods and Operators

        /// <summary>
        /// The find.
        /// </summary>
        /// <param name="a_appId">
        /// The a_app id.
        /// </param>
        /// <param name="a_roleId">
        /// The a_role id.
        /// </param>
        /// <param name="a_accountId">
        /// The a_account id.
        /// </param>
        /// <param name="a_name">
        /// The a_name.
        /// </param>
        /// <param name="a_profileType">
        /// The a_profile type.
        /// </param>
        /// <param name="a_dateFrom">
        /// The a_date from.
        /// </param>
        /// <param name="a_dateTo">
        /// The a_date to.
        /// </param>
        /// <param name="a_filterByApps">
        /// The a_filter by apps.
        /// </param>
        /// <param name="a_constraintAccountId">
        /// The a_constraint account id.
        /// </param>
        /// <param name="a_start">
        /// The a_start.
        /// </param>
        /// <param name="a_records">
        /// The a_records.
        /// </param>
        /// <param name="a_strSortBy">
        /// The a_str sort by.
        /// </param>
        /// <param name="a_bAscending">
        /// The a_b ascending.
        /// </param>
        /// <param name="a_totalCount">
        /// The a_total count.
        /// </param>
        /// <returns>
        /// The <see cref="IList"/>.
        /// </returns>
        public IList<Profile> Find(
            int? a_appId, 
            int? a_roleId, 
            int? a_accountId, 
            string a_name, 
            ProfileType? a_profileType, 
            DateTime? a_dateFrom, 
            DateTime? a_dateTo, 
            int[] a_filterByApps, 
            int? a_constraintAccountId, 
            int? a_start, 
            int? a_records, 
            string a_strSortBy, 
            bool? a_bAscending, 
            out int a_totalCount)
        {
            ICriteria criteria = GetCriteria(
                a_appId, 
                a_roleId, 
                a_accountId, 
                a_name, 
                a_profileType, 
                a_dateFrom, 
                a_dateTo, 
                a_filterByApps, 
                a_constraintAccountId, 
                a_strSortBy, 
                a_bAscending);

            // The count query gets the same filters but no ordering, since ORDER BY has no effect
            // on a row count, and it gets no paging, so the total covers all matching rows and not
            // just one page.
            ICriteria totalCountCriteria = GetCriteria(
                        a_appId, 
                        a_roleId, 
                        a_accountId, 
                        a_name, 
                        a_profileType, 
                        a_dateFrom, 
                        a_dateTo, 
                        a_filterByApps, 
                        a_constraintAccountId, 
                        null, 
                        a_bAscending).SetProjection(Projections.RowCount());

            // Paging is applied only when both start and size are given; with either one missing,
            // every matching row is returned.
            if (a_start.HasValue && a_records.HasValue)
            {
                criteria.SetFirstResult(a_start.Value);
                criteria.SetMaxResults(a_records.Value);
            }

            // The count runs as its own query before the page is read, so rows changed between the
            // two queries can make the total and the page disagree.
            a_totalCount = totalCountCriteria.UniqueResult<int>();
            return criteria.List<Profile>();
        }

        /// <summary>
        /// The find by role name.
        /// </summary>
        /// <param name="a_roleName">
        /// The a_role name.
        /// </param>
        /// <param name="a_start">
        /// The a_start.
        /// </param>
        /// <param name="a_records">
        /// The a_records.
        /// </param>
        /// <param name="a_strSortBy">
        /// The a_str sort by.
        /// </param>
        /// <param name="a_bAscending">
        /// The a_b ascending.
        /// </param>
        /// <returns>
        /// The <see cref="IList"/>.
        /// </returns>
        public IList<Profile> FindByRoleName(
            string a_roleName, 
            int? a_start, 
            int? a_records, 
            string a_strSortBy, 
            bool? a_bAscending)
        {
            try
            {
                // The stored procedure returns account names, not profiles; the profiles are then
                // loaded by matching Account.Name against that list.
                IList users = DataContext.Current().Session().CreateSQLQuery(
                            "exec GetUsersInRole :roleName")
                            .SetParameter("roleName", a_roleName)
                            .List();

                // An empty member list returns at once, which also keeps an empty IN list from
                // being sent to the database.
                if (users == null || users.Count <= 0)
                {
                    return new List<Profile>();
                }

                ICriteria criteria = GetCriteria(users, a_strSortBy, a_bAscending);

                if (a_start.HasValue && a_records.HasValue)
                {
                    criteria.SetFirstResult(a_start.Value);
                    criteria.SetMaxResults(a_records.Value);
                }

                return criteria.List<Profile>();
            }
            catch (ADOException adoEx)
            {
                if (adoEx.InnerException != null)
                {
                    // SQL Server error texts for nesting deeper than 32 levels and for recursion
                    // past 100 levels are taken to mean group roles that refer back to each other,
                    // so they are rethrown with that meaning; every other ADO error is rethrown
                    // unchanged.
                    if (adoEx.InnerException.Message.Contains(
                        "Maximum stored procedure, function, trigger, or view nesting level exceeded (limit 32)") || 
                        adoEx.InnerException.Message.Contains("The maximum recursion 100 has been exhausted before statement completion"))
                    {
                        throw new ApplicationException(
                           "Violation in roles inclusion. Backward references to group roles.", 
                           adoEx);
                    }
                }
                throw;
            }
        }

        public int CountByRole(int a_roleId)
        {
            // The count comes from a join through Roles, so each profile is counted once for the
            // given role id.
            return Convert.ToInt32(
                    DataContext.Current().Session().CreateCriteria(typeof(Profile))
                    .CreateCriteria("Roles").Add(Restrictions.IdEq(a_roleId)).SetProjection(Projections.RowCount()).UniqueResult());
        }

        /// <summary>
        /// The find.
        /// </summary>
        /// <param name="a_accName">
        /// The a_acc name.
        /// </param>
        /// <param name="a_appId">
        /// The a_app id.
        /// </param>
        /// <param name="a_timeWhenActive">
        /// The a_time when active.
        /// </param>
        /// <returns>
        /// The <see cref="IList"/>.
        /// </returns>
        public IList<Profile> Find(string a_accName, int? a_appId, DateTime? a_timeWhenActive)
        {
            ICriteria criteria = DataContext.Current().Session().CreateCriteria(typeof(Profile));
            if (!string.IsNullOrEmpty(a_accName))
            {
                criteria.CreateCriteria("Account").Add(
                      LikeSearchHelper.GetLikeExpression("Name", a_accName));
            }

            if (a_appId.HasValue)
            {
                criteria.CreateCriteria("Application").Add(Restrictions.Eq("Id", a_appId));
            }

            if (a_timeWhenActive.HasValue)
            {
                // The profile is active at the given time when ActiveFrom is null or not after it,
                // and ActiveTo is null or not before it; a null on either side means no limit on
                // that side.
                var critWhen21 = Restrictions.And(
                               Restrictions.Or(
                                   Restrictions.IsNull("ActiveFrom"),
                                   Restrictions.Le("ActiveFrom", a_timeWhenActive)),
                                   Restrictions.IsNull("ActiveTo"));
                var critWhen22 = Restrictions.And(
                               Restrictions.Or(
                                   Restrictions.IsNull("ActiveFrom"),
                                   Restrictions.Le("ActiveFrom", a_timeWhenActive)),
                                   Restrictions.Ge("ActiveTo", a_timeWhenActive));
                AbstractCriterion critWhen2 = Restrictions.Or(critWhen21, critWhen22);

                var crit = critWhen2;
                criteria.Add(crit);
            }

            // Ordering by ProfileType keeps the order of the list stable across calls; the account
            // name is matched with the shared like helper, so its wildcard rules apply.
            criteria.AddOrder(new Order("ProfileType", true));
            return criteria.List<Profile>();
        }

        #endregion

        #region Methods

        private static ICriteria GetCriteria(
            int? a_appId, 
            int? a_roleId, 
            int? a_accountId, 
            string a_name, 
            ProfileType? a_profileType, 
            DateTime? a_dateFrom, 
            DateTime? a_dateTo, 
            int[] a_filterByApps, 
            int? a_constraintAccountId, 
            string a_strSortBy, 
            bool? a_bAscending)
        {
            ICriteria criteria = DataContext.Current().Session().CreateCriteria(typeof(Profile));
            if (a_appId.HasValue)
            {
                criteria.Add(Restrictions.Eq("Application.Id", a_appId.Value));
            }

            if (a_accountId.HasValue)
            {
                criteria.Add(Restrictions.Eq("Account.Id", a_accountId.Value));
            }

            if (!string.IsNullOrEmpty(a_name))
            {
                criteria.Add(LikeSearchHelper.GetLikeExpression("Name", a_name));
            }

            if (a_profileType.HasValue)
            {
                criteria.Add(Restrictions.Eq("ProfileType", a_profileType));
            }

            if (a_roleId.HasValue)
            {
                criteria.CreateCriteria("Roles").Add(Restrictions.Eq("Id", a_roleId));
            }

            if (a_filterByApps != null && a_filterByApps.Length > 0)
            {
                criteria.CreateCriteria("Application").Add(Restrictions.In("Id", a_filterByApps));
            }
            
            if (a_constraintAccountId.HasValue)
            {
                // The account id is formatted straight into raw SQL, and this_ is the alias
                // NHibernate gives the root Profile table. A profile passes when it shares a unit
                // link (p2u_uv_id, p2u_uhv_id) with some profile of the constraint account in the
                // same application.
                var query = string.Format(
                    @"0 < (Select count(*) from Profile2UnitProfile2Unit 
                     p2u inner join Profile2UnitProfile2Unit p2uAccount 
                     on p2u.p2u_uv_id = p2uAccount.p2u_uv_id and p2u.p2u_uhv_id = p2uAccount.p2u_uhv_id inner join RoleModuleProfile profileAccount
                     on p2uAccount.p2u_pv_id = profileAccount.prof_id and this_.prof_app_id = profileAccount.prof_app_id 
                     where profileAccount.prof_acc_id = {0} )",
                    a_constraintAccountId);
                criteria.Add(Expression.Sql(query));
            }

            // sorting
            if (!string.IsNullOrEmpty(a_strSortBy))
            {
                // The sort field goes into the Order as a Profile property path, and a missing
                // ascending flag means ascending.
                criteria.AddOrder(new Order(a_strSortBy, a_bAscending.HasValue ? a_bAscending.Value : true));
            }

            AddDateRangeIntersectionCriteria(criteria, a_dateFrom, a_dateTo);

            return criteria;
        }

        private static ICriteria GetCriteria(IList users, string a_strSortBy, bool? a_bAscending)
        {
            ICriteria criteria = DataContext.Current().Session().CreateCriteria(typeof(Profile));
            // Every name goes into one IN clause, so its size grows with the number of role
            // members.
            criteria.CreateCriteria("Account").Add(Restrictions.In("Name", users));

            if (!string.IsNullOrEmpty(a_strSortBy))
            {
                criteria.AddOrder(
                    new Order(a_strSortBy, a_bAscending.HasValue ? a_bAscending.Value : true));
            }

            return criteria;
        }

        /// <summary>
        /// The add date range intersection criteria.
        /// </summary>
        /// <param name="criteria">
        /// The criteria.
        /// </param>
        /// <param name="a_dateFrom">
        /// The a_date from.
        /// </param>
        /// <param name="a_dateTo">
        /// The a_date to.
        /// </param>
        private static void AddDateRangeIntersectionCriteria(ICriteria criteria, DateTime? a_dateFrom, DateTime? a_dateTo)
        {
            // User period intersection criteria
            if (!a_dateTo.HasValue && !a_dateFrom.HasValue)
            {
                // With neither date given the query is not limited by period at all.
                return;
            }

            // we have date range, let's find date rage intersections
            a_dateTo = a_dateTo.HasValue ? a_dateTo : DateTime.MaxValue;
            a_dateFrom = a_dateFrom.HasValue ? a_dateFrom : DateTime.MinValue;

            AbstractCriterion if1From = Restrictions.And(
                Restrictions.Or(Restrictions.Le("ActiveFrom", a_dateTo), Restrictions.IsNull("ActiveFrom")),
                Restrictions.Or(Restrictions.Ge("ActiveTo", a_dateFrom), Restrictions.IsNull("ActiveTo")));

            AbstractCriterion if1To = Restrictions.And(
                Restrictions.Or(Restrictions.Le("ActiveFrom", a_dateTo), Restrictions.IsNull("ActiveFrom")),
                Restrictions.Or(Restrictions.Ge("ActiveTo", a_dateTo), Restrictions.IsNull("ActiveTo")));

            // A profile passes when its active period overlaps the requested range in any way.
            // With ActiveFrom 1 Jan, ActiveTo 31 Jan and a range of 10 to 20 Jan, it matches; a
            // profile lying wholly inside the range, such as 12 to 15 Jan, matches as well.
            criteria.Add(Restrictions.Or(if1To, if1From));
        }

        /// <summary>
        /// The find.
        /// </summary>
        /// <param name="a_name">
        /// The a_name.
        /// </param>
        /// <param name="a_account">
        /// The a_account.
        /// </param>
        /// <param name="a_applicationName">
        /// The a_application name.
        /// </param>
        /// <param name="a_activeFrom">
        /// The a_active from.
        /// </param>
        /// <param name="a_activeTo">
        /// The a_active to.
        /// </param>
        /// <param name="a_filterByApps">
        /// The a_filter by apps.
        /// </param>
        /// <param name="a_constraintAccountId">
        /// The a_constraint account id.
        /// </param>
        /// <param name="a_start">
        /// The a_start.
        /// </param>
        /// <param name="a_records">
        /// The a_records.
        /// </param>
        /// <param name="a_strOrderBy">
        /// The a_str order by.
        /// </param>
        /// <param name="a_bAscending">
        /// The a_b ascending.
        /// </param>
        /// <returns>
        /// The <see cref="IList"/>.
        /// </returns>
        public IList<Profile> FindByParameters(
            string a_name, 
            int a_account, 
            string a_applicationName, 
            DateTime? a_activeFrom, 
            DateTime? a_activeTo, 
            int[] a_filterByApps, 
            int? a_constraintAccountId, 
            int? a_start, 
            int? a_records, 
            string a_strOrderBy, 
            bool? a_bAscending, 
            out int a_totalCount)
        {
            ICriteria criteria = BuildCriteria(
                a_name, 
                a_account, 
                null, 
                null, 
                a_applicationName, 
                null, 
                a_activeFrom, 
                a_activeTo, 
                a_filterByApps, 
                a_constraintAccountId, 
                a_strOrderBy, 
                a_bAscending);

            // The total is built with no order and no ascending flag, because sorting would not
            // change the row count.
            ICriteria totalCriteria = BuildCriteria(
                a_name,
                a_account,
                null,
                null,
                a_applicationName,
                null,
                a_activeFrom,
                a_activeTo,
                a_filterByApps,
                a_constraintAccountId,
                null,
                null).SetProjection(Projections.RowCount());

            if (a_start.HasValue && a_records.HasValue)
            {
                criteria.SetFirstResult(a_start.Value);
                criteria.SetMaxResults(a_records.Value);
            }

            a_totalCount = totalCriteria.UniqueResult<int>();

            return criteria.List<Profile>();
        }

        /// <summary>
        /// The get primary account profile.
        /// </summary>
        /// <param name="a_accountLogin">
        /// The a_account login.
        /// </param>
        /// <param name="a_application">
        /// The a_application.
        /// </param>
        /// <returns>
        /// The <see cref="Profile"/>.
        /// </returns>
        public Profile GetPrimaryAccountProfile(string a_accountLogin, int a_application)
        {
            // Passing the current time as both bounds leaves only PRIMARY profiles that are active
            // at this moment.
            ICriteria builder = BuildCriteria(
                null,
                null,
                a_accountLogin,
                a_application,
                null,
                ProfileType.Primary,
                DateTimeApp.Now,
                DateTimeApp.Now,
                null,
                null,
                null,
                null);

            // Sorting by Id picks the lowest id when one account has several matching primary
            // profiles; null is returned when none match.
            builder.AddOrder(Order.Asc("Id"));

            return builder.List<Profile>().FirstOrDefault();
        }

        /// <summary>
        /// The build criteria.
        /// </summary>
        /// <param name="a_name">
        /// The a_name.
        /// </param>
        /// <param name="a_account">
        /// The a_account.
        /// </param>
        /// <param name="a_applicationId">
        /// The a_applicationId.
        /// </param>
        /// <param name="a_applicationName">
        /// The a_application name.
        /// </param>
        /// <param name="a_type">
        /// The a_type.
        /// </param>
        /// <param name="a_activeFrom">
        /// The a_active from.
        /// </param>
        /// <param name="a_activeTo">
        /// The a_active to.
        /// </param>
        /// <param name="a_filterByApps">
        /// The a_filter by apps.
        /// </param>
        /// <param name="a_constraintAccountId">
        /// The a_constraint account id;
        /// </param>
        /// <param name="a_strOrderBy">
        /// The a_str order by.
        /// </param>
        /// <param name="a_bAscending">
        /// The a_b ascending.
        /// </param>
        /// <returns>
        /// The build criteria.
        /// </returns>
        private static ICriteria BuildCriteria(
            string a_name, 
            int? a_account, 
            string a_accountLogin,
            int? a_applicationId,
            string a_applicationName, 
            ProfileType? a_type, 
            DateTime? a_activeFrom, 
            DateTime? a_activeTo, 
            int[] a_filterByApps, 
            int? a_constraintAccountId,
            string a_strOrderBy, 
            bool? a_bAscending)
        {
            ICriteria criteria = DataContext.Current().Session().CreateCriteria(typeof(Profile));
            if (!string.IsNullOrEmpty(a_name))
            {
                // A trailing asterisk turns the name into a LIKE pattern, and every asterisk in
                // the name becomes %; so "adm*" matches "admin". Without a trailing asterisk the
                // name must match exactly, and any asterisk inside it is taken as a literal
                // character.
                if (a_name.EndsWith("*", StringComparison.Ordinal))
                {
                    criteria.Add(Restrictions.Like("Name", a_name.Replace('*', '%')));
                }
                else
                {
                    criteria.Add(Restrictions.Eq("Name", a_name));
                }
            }

            if (a_account.HasValue)
            {
                criteria.Add(Restrictions.Eq("Account.Id", a_account));
            }

            if (!string.IsNullOrEmpty(a_accountLogin))
            {
                criteria.CreateCriteria("Account", "Acc").Add(
                    Restrictions.Eq("Acc.Name", a_accountLogin));
            }

            if (a_type.HasValue)
            {
                criteria.Add(Restrictions.Eq("ProfileType", a_type.Value));
            }

            if (a_applicationId.HasValue)
            {
                criteria.Add(Restrictions.Eq("Application.Id", a_applicationId.Value));
            }

            if (a_filterByApps != null && a_filterByApps.Length != 0)
            {
                criteria.Add(Restrictions.In("Application.Id", a_filterByApps));
            }

            // constraint by account
            if (a_constraintAccountId.HasValue)
            {
                // Same raw SQL filter as in GetCriteria; it depends on NHibernate calling the root
                // table this_, and the id is put into the text rather than bound as a parameter.
                var query = string.Format(
                    @"0 < (Select count(*) from Profile2UnitProfile2Unit 
                     p2u inner join Profile2UnitProfile2Unit p2uAccount 
                     on p2u.p2u_uv_id = p2uAccount.p2u_uv_id and p2u.p2u_uhv_id = p2uAccount.p2u_uhv_id inner join RoleModuleProfile profileAccount
                     on p2uAccount.p2u_pv_id = profileAccount.prof_id and this_.prof_app_id = profileAccount.prof_app_id 
                     where profileAccount.prof_acc_id = {0} )",
                    a_constraintAccountId);
                criteria.Add(Expression.Sql(query));
            }

            // application name
            if (!string.IsNullOrEmpty(a_applicationName))
            {
                criteria.CreateCriteria("Application", "app", NHibernate.SqlCommand.JoinType.InnerJoin);
                // The application name is always matched as a prefix, so "Pay" matches "Payroll".
                criteria.Add(Restrictions.Like("app.Name", a_applicationName + "%"));
            }

            // Date Range conditions

            // active from range
            if (a_activeFrom.HasValue)
            {
                // Here each date is checked against the opposite end of the profile's period. This
                // keeps profiles whose period overlaps the range in any way, including periods
                // that lie wholly inside it.
                criteria.Add(Restrictions.Or(Restrictions.Ge("ActiveTo", a_activeFrom.Value), Restrictions.IsNull("ActiveTo")));
            }

            // active to range
            if (a_activeTo.HasValue)
            {
                criteria.Add(Restrictions.Or(Restrictions.Le("ActiveFrom", a_activeTo.Value), Restrictions.IsNull("ActiveFrom")));
            }

            // sorting
            if (!string.IsNullOrEmpty(a_strOrderBy))
            {
                if (a_strOrderBy == "ApplicationName")
                {
                    // The join to Application under the alias "app" is made only once; when a name
                    // filter has already added it, creating it again with the same alias would
                    // clash.
                    if (string.IsNullOrEmpty(a_applicationName))
                    {
                        criteria.CreateCriteria("Application", "app", NHibernate.SqlCommand.JoinType.InnerJoin);
                    }

                    // ApplicationName is not a property of Profile, so it sorts by the joined
                    // application's name and then by the profile name, both in the same direction.
                    criteria.AddOrder(new Order("app.Name", a_bAscending.HasValue ? a_bAscending.Value : true));
                    criteria.AddOrder(new Order("Name", a_bAscending.HasValue ? a_bAscending.Value : true));
                }
                else
                {
                    criteria.AddOrder(new Order(a_strOrderBy, a_bAscending.HasValue ? a_bAscending.Value : true));
                }
            }
            
            return criteria;
        }

        #endregion
    }
}

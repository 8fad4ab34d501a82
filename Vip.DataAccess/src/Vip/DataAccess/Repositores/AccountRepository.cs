/*
 * Looks up accounts through the NHibernate session of the current DataContext. GetByName matches a
 * name exactly. Find and FindByParameters each build two criteria from the same filters: one is
 * paged and ordered for the rows, the other is projected to a count for the total, so a caller
 * gets one page plus the overall number of matches. Both filter builders leave out removed
 * accounts. They can also keep only accounts linked to given applications, or only accounts that
 * share a profile-unit assignment with a given account. They differ in name matching and in the
 * extra filters each one offers.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using NHibernate;
using NHibernate.Criterion;
using NHibernate.SqlCommand;
using NHibernate.Transform;
using RentaRel.Framework.Data;
using Vip.DataAccess.Utils;
using Vip.DomainModel.Account;
using Vip.DomainModel.IRepositores;
using RentaRel.Framework.Data.Entities.NHibernate5;

namespace Vip.DataAccess.Repositores
{
   public class AccountRepository : IAccountRepository
   {
      /// <summary>
      /// Returns null when no account has that name. If several match, the first row of an
      /// unordered query is returned.
      /// </summary>
      public Account GetByName(string a_name)
      {
         ICriteria criteria = DataContext.Current().Session().CreateCriteria(typeof (Account));
         criteria.Add(Restrictions.Eq("Name", a_name));
         return criteria.List<Account>().FirstOrDefault();
      }

      public IList<Account> Find(int? a_appId, string a_name, string a_surname,
         string a_firstName, int? a_roleId, int[] a_filterByApps, int? a_accountId, int? a_start,
         int? a_records, string a_order, bool? a_orderBy, out int a_totalCount)
      {
         // The filter builder is called twice because paging and ordering go only on the row
         // query, while the count query gets a distinct-Id projection instead.
         ICriteria criteria = CreateCriteria(a_appId, a_name, a_surname, a_firstName, a_roleId, a_filterByApps,
            a_accountId);
         ICriteria totalCriteria = CreateCriteria(a_appId, a_name, a_surname, a_firstName, a_roleId, a_filterByApps,
            a_accountId).SetProjection(Projections.CountDistinct("Id"));
         // Paging applies only when both start and records are given; otherwise every match is
         // returned.
         if (a_start.HasValue && a_records.HasValue)
         {
            criteria.SetFirstResult(a_start.Value);
            criteria.SetMaxResults(a_records.Value);
         }
         if (!string.IsNullOrEmpty(a_order))
         {
            // A missing direction sorts ascending, so a_order "Surname" with a_orderBy null yields
            // ORDER BY Surname ascending.
            criteria.AddOrder(new Order(a_order, a_orderBy.HasValue ? a_orderBy.Value : true));
         }
         // The count query runs as its own round trip before the page query.
         a_totalCount = totalCriteria.UniqueResult<int>();
         return criteria.List<Account>();
      }

      /// <summary>
      /// Name parts go through LikeSearchHelper, so a value such as "Smi*" becomes a prefix match
      /// and anything else is matched exactly. An app or role filter switches the query to grouped
      /// rows.
      /// </summary>
      private static ICriteria CreateCriteria(int? a_appId, string a_name, string a_surname,
         string a_firstName, int? a_roleId, int[] a_filterByApps, int? a_accountId)
      {
         ICriteria criteria = DataContext.Current().Session().CreateCriteria(typeof (UserAccount));
         if (!string.IsNullOrEmpty(a_name))
         {
            criteria.Add(LikeSearchHelper.GetLikeExpression("Name", a_name));
         }
         if (!string.IsNullOrEmpty(a_firstName))
         {
            criteria.Add(LikeSearchHelper.GetLikeExpression("FirstName", a_firstName));
         }
         if (!string.IsNullOrEmpty(a_surname))
         {
            criteria.Add(LikeSearchHelper.GetLikeExpression("Surname", a_surname));
         }
         // Joining Profiles can return one row per profile for the same account. Grouping on the
         // account columns collapses these back to one row per account.
         if (a_roleId.HasValue || a_appId.HasValue)
         {
            criteria.SetProjection(Projections.ProjectionList()
               .Add(Projections.GroupProperty("Id"), "Id")
               .Add(Projections.GroupProperty("Name"), "Name")
               .Add(Projections.GroupProperty("FirstName"), "FirstName")
               .Add(Projections.GroupProperty("Surname"), "Surname")
               .Add(Projections.GroupProperty("IsRemoved"), "IsRemoved")
               .Add(Projections.CountDistinct("Profiles"))
               );

            // The grouped rows are mapped into UserAccount objects by alias. Only the five aliased
            // properties are filled; the unaliased profile count has no property to land in.
            criteria.SetResultTransformer(new AliasToBeanResultTransformer(typeof (UserAccount)));

            // This inner join also drops accounts with no profiles whenever an app or role filter
            // is set.
            criteria.CreateAlias("Profiles", "Profiles");
            if (a_appId.HasValue)
            {
               criteria.Add(Restrictions.Eq("Profiles.Application.Id", a_appId.Value));
            }
            if (a_roleId.HasValue)
            {
               // Left outer joins let a role match either directly on a profile (roles1) or
               // through a role group (roles2). The Or keeps an account if either path hits the
               // id.
               criteria.CreateAlias("Profiles.Roles", "roles1", JoinType.LeftOuterJoin)
                  .CreateAlias("roles1.Roles", "group", JoinType.LeftOuterJoin)
                  .CreateAlias("group.Role", "roles2", JoinType.LeftOuterJoin)
                  .Add(Restrictions.Or(Restrictions.Eq("roles1.Id", a_roleId.Value),
                     Restrictions.Eq("roles2.Id", a_roleId.Value)));
            }
         }
         if (a_filterByApps != null && a_filterByApps.Length > 0)
         {
            // The subquery yields the ids of accounts linked to any of the listed applications. An
            // account linked to several of them still passes only once, because it is tested with
            // IN.
            DetachedCriteria appFilter = DetachedCriteria.For<UserAccount>("appAcc")
               .CreateAlias("appAcc.Applications", "app")
               .Add(Restrictions.In("app.Id", a_filterByApps))
               .SetProjection(Projections.Property("appAcc.Id"));
            criteria.Add(Subqueries.PropertyIn("Id", appFilter));
         }
         if (a_accountId.HasValue)
         {
            // Keeps an account if at least one of its profiles links to a unit that a profile of
            // account a_accountId also links to, matching on both unit columns and requiring the
            // same application. this_ is the root alias NHibernate gives the UserAccount table, so
            // this SQL depends on that alias and column name.
            string subSelectClause =
               $@"0 < (Select count(*) from RoleModuleProfile profile inner join Profile2UnitProfile2Unit 
                     p2u on profile.prof_id = p2u.p2u_pv_id inner join Profile2UnitProfile2Unit p2uAccount 
                     on p2u.p2u_uv_id = p2uAccount.p2u_uv_id and p2u.p2u_uhv_id = p2uAccount.p2u_uhv_id inner join RoleModuleProfile profileAccount
                     on p2uAccount.p2u_pv_id = profileAccount.prof_id and profile.prof_app_id = profileAccount.prof_app_id 
                     where profile.prof_acc_id = this_.ACCUSR_ID and profileAccount.prof_acc_id = {a_accountId} )";
            criteria.Add(Expression.Sql(subSelectClause));
         }
         // This filter is added on every call, so removed accounts never appear in either the rows
         // or the count.
         criteria.Add(Restrictions.Eq("IsRemoved", false));
         return criteria;
      }

      public IEnumerable<Account> FindByParameters(string a_firstName, string a_lastName, string a_primaryId,
         string a_secondaryId, int[] a_filterByApps, int? a_accountId, int? a_start, int? a_records, string a_strOrderBy,
         bool? a_bAscending, out int a_totalCount)
      {
         // The count criteria get null ordering arguments because a row count does not need an
         // order.
         ICriteria criteria = BuildCriteria(a_firstName, a_lastName, a_primaryId, a_secondaryId, a_filterByApps,
            a_accountId, a_strOrderBy, a_bAscending);
         ICriteria totalCriteria = BuildCriteria(a_firstName, a_lastName, a_primaryId, a_secondaryId, a_filterByApps,
               a_accountId, null, null)
            .SetProjection(Projections.RowCount());
         if (a_start.HasValue && a_records.HasValue)
         {
            criteria.SetFirstResult(a_start.Value);
            criteria.SetMaxResults(a_records.Value);
         }
         // RowCount counts result rows here, which is valid because this builder adds no joins
         // that could repeat an account.
         a_totalCount = totalCriteria.UniqueResult<int>();
         return criteria.List<Account>();
      }

      /// <summary>
      /// Surname and first name switch to LIKE only when the value ends in '*'. Every '*' then
      /// becomes '%', so "Sm*th*" becomes LIKE 'Sm%th%'. There is no minimum length, unlike
      /// LikeSearchHelper. Otherwise the match is exact equality.
      /// </summary>
      private static ICriteria BuildCriteria(string a_firstName, string a_lastName, string a_primaryId,
         string a_secondaryId, int[] a_filterByApps, int? a_accountId, string a_strOrderBy, bool? a_bAscending)
      {
         ICriteria criteria = DataContext.Current().Session().CreateCriteria(typeof (UserAccount));
         if (!string.IsNullOrEmpty(a_lastName))
         {
            if (a_lastName.EndsWith("*", System.StringComparison.Ordinal))
            {
               criteria.Add(Restrictions.Like("Surname", a_lastName.Replace('*', '%')));
            }
            else
            {
               criteria.Add(Restrictions.Eq("Surname", a_lastName));
            }
         }
         if (!string.IsNullOrEmpty(a_firstName))
         {
            if (a_firstName.EndsWith("*", System.StringComparison.Ordinal))
            {
               criteria.Add(Restrictions.Like("FirstName", a_firstName.Replace('*', '%')));
            }
            else
            {
               criteria.Add(Restrictions.Eq("FirstName", a_firstName));
            }
         }
         // Primary and secondary ids are always compared exactly; '*' has no wildcard meaning for
         // them.
         if (!string.IsNullOrEmpty(a_primaryId))
         {
            criteria.Add(Restrictions.Eq("PrimaryId", a_primaryId));
         }
         if (!string.IsNullOrEmpty(a_secondaryId))
         {
            criteria.Add(Restrictions.Eq("SecondaryId", a_secondaryId));
         }
         if (a_filterByApps != null && a_filterByApps.Length != 0)
         {
            DetachedCriteria appFilter = DetachedCriteria.For<UserAccount>("appAcc")
               .CreateAlias("appAcc.Applications", "app")
               .Add(Restrictions.In("app.Id", a_filterByApps))
               .SetProjection(Projections.Property("appAcc.Id"));
            criteria.Add(Subqueries.PropertyIn("Id", appFilter));
         }
         if (a_accountId.HasValue)
         {
            string subSelectClause =
               $@"0 < (Select count(*) from RoleModuleProfile profile inner join Profile2UnitProfile2Unit 
                     p2u on profile.prof_id = p2u.p2u_pv_id inner join Profile2UnitProfile2Unit p2uAccount 
                     on p2u.p2u_uv_id = p2uAccount.p2u_uv_id and p2u.p2u_uhv_id = p2uAccount.p2u_uhv_id inner join RoleModuleProfile profileAccount
                     on p2uAccount.p2u_pv_id = profileAccount.prof_id and profile.prof_app_id = profileAccount.prof_app_id 
                     where profile.prof_acc_id = this_.ACCUSR_ID and profileAccount.prof_acc_id = {a_accountId} )";

            criteria.Add(Expression.Sql(subSelectClause));
         }
         criteria.Add(Restrictions.Eq("IsRemoved", false));
         if (!string.IsNullOrEmpty(a_strOrderBy))
         {
            // A missing direction sorts ascending, the same default that Find uses.
            criteria.AddOrder(new Order(a_strOrderBy, a_bAscending.HasValue ? a_bAscending.Value : true));
         }
         return criteria;
      }
   }
}

/*
 * Queries Application entities through NHibernate criteria for filtered and paged lists, a lookup
 * by name and counts. Each list method builds its filter twice with a matching private
 * BuildCriteria overload: once for the page of entities and once as a row-count projection without
 * paging or order. The count is returned through an out parameter. The first overload filters on
 * name and on the active and published flags. The second keeps published applications and filters
 * by id sets and joined accounts. The third uses a like helper for the name, keeps published rows
 * and can filter by one account.
 */
using System.Collections.Generic;
using System.Linq;
using NHibernate;
using NHibernate.Criterion;
using RentaRel.Framework.Data;
using Vip.DataAccess.Utils;
using Vip.DomainModel.Application;
using Vip.DomainModel.IRepositores;
using RentaRel.Framework.Data.Entities.NHibernate5;

namespace Vip.DataAccess.Repositores
{
   public class ApplicationRepository : IApplicationRepository
   {
      public IEnumerable<Application> FindByParameters(string a_name, bool? a_active, bool? a_publish, int a_start,
         int a_records, string a_strOrderBy, bool? a_bAscending, out int a_totalCount)
      {
         // Paging here is always applied, so the caller must pass both start and records.
         ICriteria criteria = BuildCriteria(a_name, a_active, a_publish, a_strOrderBy, a_bAscending);
         // The count criteria gets no order; for example, 45 matches with start 40 and records 10
         // return 5 entities and a_totalCount 45.
         ICriteria totalCriteria = BuildCriteria(a_name, a_active, a_publish, null, null)
            .SetProjection(Projections.RowCount());
         criteria.SetFirstResult(a_start);
         criteria.SetMaxResults(a_records);
         a_totalCount = totalCriteria.UniqueResult<int>();
         return criteria.List<Application>();
      }

      private static ICriteria BuildCriteria(string a_name, bool? a_active, bool? a_publish, string a_strOrderBy,
         bool? a_bAscending)
      {
         ICriteria criteria = DataContext.Current().Session().CreateCriteria(typeof (Application));
         if (!string.IsNullOrEmpty(a_name))
         {
            // This check uses a culture-aware comparison, while the other searches use an ordinal
            // one.
            if (a_name.EndsWith("*", System.StringComparison.CurrentCulture))
            {
               // Only a trailing '*' switches to LIKE, but Replace turns every '*' into '%', so
               // "a*b*" becomes "a%b%". A name such as "a*b", with its star only in the middle, is
               // matched exactly, star included.
               criteria.Add(Restrictions.Like("Name", a_name.Replace('*', '%')));
            }
            else
            {
               criteria.Add(Restrictions.Eq("Name", a_name));
            }
         }
         if (a_active.HasValue)
         {
            criteria.Add(Restrictions.Eq("Active", a_active.Value));
         }
         if (a_publish.HasValue)
         {
            criteria.Add(Restrictions.Eq("Published", a_publish.Value));
         }
         if (!string.IsNullOrEmpty(a_strOrderBy))
         {
            // Sorting is ascending when a_bAscending is null.
            criteria.AddOrder(new Order(a_strOrderBy, a_bAscending == null || a_bAscending.Value));
         }
         return criteria;
      }

      public Application FindByName(string a_name)
      {
         ICriteria criteria = DataContext.Current().Session().CreateCriteria(typeof (Application));
         criteria.Add(Restrictions.Eq("Name", a_name));
         // Takes the first row of the full list, so duplicate names raise no error, and no match
         // returns null.
         return criteria.List<Application>().FirstOrDefault();
      }

      /// <summary>
      /// Filters by application id, account id or name and by included and excluded id sets; paging
      /// applies only when both start and records are given, and the count uses the same filters
      /// without sort.
      /// </summary>
      public IList<Application> FindApplications(int? a_appId, int? a_userId, string a_userName,
         int[] appsNotInActive, int[] a_filterByApps, int? a_start, int? a_records, string a_strSortBy,
         bool? a_bAscending, out int a_total)
      {
         ICriteria criteria = BuildCriteria(a_appId, a_userId, a_userName, appsNotInActive, a_filterByApps, a_strSortBy,
            a_bAscending);
         ICriteria totalCriteria = BuildCriteria(a_appId, a_userId, a_userName, appsNotInActive, a_filterByApps, null,
               null)
            .SetProjection(Projections.RowCount());
         if (a_start.HasValue && a_records.HasValue)
         {
            criteria.SetFirstResult(a_start.Value);
            criteria.SetMaxResults(a_records.Value);
         }
         a_total = totalCriteria.UniqueResult<int>();
         return criteria.List<Application>();
      }

      private static ICriteria BuildCriteria(int? a_appId, int? a_userId, string a_userName, int[] appsNotInActive,
         int[] a_filterByApps, string a_strSortBy, bool? a_bAscending)
      {
            ICriteria criteria = DataContext.Current().Session().CreateCriteria(typeof(Application));
            if (a_appId.HasValue)
            {
                criteria.Add(Restrictions.Eq("Id", a_appId.Value));
            }
            ICriteria accountsCriteria = null;
            if (a_userId.HasValue)
            {
                // If both a user id and a user name are given, they share one join to Accounts,
                // so the two conditions must hold for the same account.
                accountsCriteria = criteria.CreateCriteria("Accounts");
                accountsCriteria.Add(Restrictions.Eq("Id", a_userId.Value));
            }
            if (!string.IsNullOrEmpty(a_userName))
            {
                (accountsCriteria ?? criteria.CreateCriteria("Accounts")).Add(Restrictions.Eq("Name", a_userName));
            }
            if (appsNotInActive != null && appsNotInActive.Length > 0)
            {
                // Applications in appsNotInActive are excluded, and only applications in
                // a_filterByApps are kept; an empty or null array skips its filter.
                criteria.Add(Restrictions.Not(Restrictions.In("Id", appsNotInActive)));
            }
            if (a_filterByApps != null && a_filterByApps.Length > 0)
            {
                criteria.Add(Restrictions.In("Id", a_filterByApps));
            }
            // Only published applications are ever returned by these searches.
            criteria.Add(Restrictions.Eq("Published", true));
            if (!string.IsNullOrEmpty(a_strSortBy))
            {
                // A null direction sorts ascending.
                criteria.AddOrder(new Order(a_strSortBy, a_bAscending.HasValue ? a_bAscending.Value : true));
            }
            return criteria;
      }

      /// <summary>
      /// a_order names the property to sort by and a_orderBy gives its direction, ascending when
      /// null; the other filters come from the third BuildCriteria overload.
      /// </summary>
      public IList<Application> Find(string a_name, int? a_user, int[] a_filterByApps,
         int? a_start, int? a_records, string a_order, bool? a_orderBy, out int a_totalCount)
      {
         // The count query gets no paging and no ordering, so it reports every matching
         // application.
         ICriteria totalCriteria = BuildCriteria(a_name, a_user, a_filterByApps).SetProjection(Projections.RowCount());
         ICriteria criteria = BuildCriteria(a_name, a_user, a_filterByApps);
         if (a_start.HasValue && a_records.HasValue)
         {
            criteria.SetFirstResult(a_start.Value);
            criteria.SetMaxResults(a_records.Value);
         }
         if (!string.IsNullOrEmpty(a_order))
         {
            criteria.AddOrder(new Order(a_order, a_orderBy.HasValue ? a_orderBy.Value : true));
         }
         a_totalCount = totalCriteria.UniqueResult<int>();
         return criteria.List<Application>();
      }

      /// <summary>
      /// Counts published applications whose name matches the like expression, with no id or
      /// account filter.
      /// </summary>
      public int Count(string a_name)
      {
         ICriteria criteria = BuildCriteria(a_name, null, null);
         return criteria.SetProjection(Projections.RowCount()).UniqueResult<int>();
      }

      public int CountByRole(int a_roleId)
      {
         ICriteria criteria = DataContext.Current().Session().CreateCriteria(typeof (Application));
         criteria.Add(Restrictions.Eq("Published", true));
         // Joins to Roles and keeps applications linked to the role whose identifier is a_roleId.
         criteria.CreateCriteria("Roles").Add(Restrictions.IdEq(a_roleId));
         // Casting the untyped result to int assumes the row count comes back as an int.
         return (int) criteria.SetProjection(Projections.RowCount()).UniqueResult();
      }

      private static ICriteria BuildCriteria(string a_name, int? a_user, int[] a_filterByApps)
      {
         ICriteria criteria = DataContext.Current().Session().CreateCriteria(typeof (Application));
         if (!string.IsNullOrEmpty(a_name))
         {
            // The name restriction comes from LikeSearchHelper, not from the '*' to '%'
            // replacement used by the first overload.
            criteria.Add(LikeSearchHelper.GetLikeExpression("Name", a_name));
         }
         // Only published applications are counted or listed.
         criteria.Add(Restrictions.Eq("Published", true));
         // An empty id array is ignored like null, so it lists all published applications rather
         // than none.
         if (a_filterByApps != null && a_filterByApps.Length != 0)
         {
            criteria.Add(Restrictions.In("Id", a_filterByApps));
         }
         // Filtering by user joins to Accounts, so only applications linked to that account
         // remain.
         if (a_user != null)
         {
            criteria.CreateCriteria("Accounts").Add(Restrictions.Eq("Id", a_user.Value));
         }
         return criteria;
      }
   }
}

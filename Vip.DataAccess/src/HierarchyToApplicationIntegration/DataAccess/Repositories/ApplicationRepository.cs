/*
 * Searches Application entities through NHibernate criteria and returns one page of matches plus
 * the total count of all matches. FindByParameters builds two identical criteria with
 * BuildCriteria. It turns one into a row-count projection and adds sort and paging only to the
 * other, so the count ignores the page.
 */
using System.Collections.Generic;
using HierarchyToApplicationIntegration.DomainModel;
using HierarchyToApplicationIntegration.DomainModel.IRepositories;
using NHibernate;
using NHibernate.Criterion;
using RentaRel.Framework.Data;
using RentaRel.Framework.Data.Entities.NHibernate5;

namespace HierarchyToApplicationIntegration.DataAccess.Repositories
{
	/// <summary>
	/// Applications for binding hierarchies, optionally restricted to the given application ids.
	/// </summary>
	public class ApplicationRepository : IApplicationRepository
	{
		public IList<Application> FindByParameters(string a_name, bool? a_activated, int? a_start, int? a_records, string a_strSortBy, bool? a_bAscending, int[] a_filterByApps, out int a_totalCount)
		{
			var criteria = BuildCriteria(a_name, a_activated, a_filterByApps);
			// A second criteria is built because putting a row-count projection on the listing
			// criteria would replace its entity results.
			var criteriaCount = BuildCriteria(a_name, a_activated, a_filterByApps).SetProjection(Projections.RowCount());

			if (!string.IsNullOrEmpty(a_strSortBy))
				criteria.AddOrder(new Order(a_strSortBy, a_bAscending ?? true));

			// Paging applies only when both start and records are given; for example, start 20 and
			// records 10 return rows 21 to 30 of the sorted result.
			if (a_start.HasValue && a_records.HasValue)
			{
				criteria.SetFirstResult(a_start.Value);
				criteria.SetMaxResults(a_records.Value);
			}

			a_totalCount = criteriaCount.UniqueResult<int>();
			return criteria.List<Application>();
		}

		private static ICriteria BuildCriteria(string a_name, bool? a_activated, int[] a_filterByApps)
		{
			var criteria = DataContext.Current().Session().CreateCriteria(typeof(Application));

			if (!string.IsNullOrEmpty(a_name))
				criteria.Add(a_name.Contains("*") ? Restrictions.Like("Name", a_name.Replace('*', '%')) : Restrictions.Eq("Name", a_name));

			if (a_activated.HasValue)
				criteria.Add(Restrictions.Eq("Active", a_activated.Value));

			// A null filter means all applications; an empty one means none.
			if (a_filterByApps != null)
				criteria.Add(Restrictions.In("Id", a_filterByApps));

			return criteria;
		}
	}
}

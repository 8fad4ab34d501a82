/*
 * Queries any mapped entity type T that has Name and Activated properties. It returns a sorted,
 * paged list together with the total number of matches, and the caller chooses T.
 */
using System.Collections.Generic;
using HierarchyToApplicationIntegration.DomainModel.IRepositories;
using NHibernate;
using NHibernate.Criterion;
using RentaRel.Framework.Data;
using RentaRel.Framework.Data.Entities.NHibernate5;

namespace HierarchyToApplicationIntegration.DataAccess.Repositories
{
	/// <summary>
	/// Hierarchies offered for binding to applications, filtered by name and activation.
	/// </summary>
	public class HierarchyRepository : IHierarchyRepository
	{
		public IList<T> FindByParameters<T>(string a_name, bool? a_activated, int? a_start, int? a_records, string a_strSortBy, bool? a_bAscending, out int a_totalCount)
		{
			// BuildCriteria runs twice. One instance gets order and paging; the other gets only
			// the RowCount projection, so a_totalCount counts every match while the list holds one
			// page. Paging needs both a_start and a_records.
			var criteria = BuildCriteria<T>(a_name, a_activated);
			var criteriaCount = BuildCriteria<T>(a_name, a_activated).SetProjection(Projections.RowCount());

			if (!string.IsNullOrEmpty(a_strSortBy))
				criteria.AddOrder(new Order(a_strSortBy, a_bAscending ?? true));

			if (a_start.HasValue && a_records.HasValue)
			{
				criteria.SetFirstResult(a_start.Value);
				criteria.SetMaxResults(a_records.Value);
			}

			a_totalCount = criteriaCount.UniqueResult<int>();
			return criteria.List<T>();
		}

		private static ICriteria BuildCriteria<T>(string a_name, bool? a_activated)
		{
			var criteria = DataContext.Current().Session().CreateCriteria(typeof(T));

			// A '*' is the wildcard; without it the match is exact.
			if (!string.IsNullOrEmpty(a_name))
				criteria.Add(a_name.Contains("*") ? Restrictions.Like("Name", a_name.Replace('*', '%')) : Restrictions.Eq("Name", a_name));

			// false also matches NULL Activated, and a null a_activated adds no filter.
			if (a_activated.HasValue)
				criteria.Add(a_activated.Value ? (ICriterion)Restrictions.Eq("Activated", true) : Restrictions.Or(Restrictions.Eq("Activated", false), Restrictions.IsNull("Activated")));

			return criteria;
		}
	}
}

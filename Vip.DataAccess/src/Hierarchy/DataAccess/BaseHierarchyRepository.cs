/*
 * Builds and runs NHibernate criteria queries for a hierarchy entity type passed to each call as
 * TCriteria, on the session from DataContext.Current(). The filtered searches share BuildCriteria,
 * which turns an optional name pattern, published and activated flags and a sort column into
 * restrictions. Each search then builds a second criteria from the same filters, without ordering,
 * and projects it to a row count. It runs that count before the paged list query, so the out total
 * covers every match and not only the returned page.
 */
using System.Collections;
using System.Collections.Generic;
using Hierarchy.DataAccess.Repositories;
using Hierarchy.DomainModel;
using Hierarchy.DomainModel.IRepositories;
using NHibernate;
using NHibernate.Criterion;
using NHibernate.SqlCommand;
using RentaRel.Framework.Data;
using RentaRel.Framework.Data.Entities.NHibernate5;

namespace Hierarchy.DataAccess
{
	public abstract class BaseHierarchyRepository<T> : AbstractRepository<T>, IHierarchyRepository where T : IValidatable
	{
		/// <summary>
		/// Returns every TCriteria row with no filter; the total comes from a separate row-count
		/// projection query.
		/// </summary>
		public IList<TCriteria> FindByParameters<TCriteria>(out int a_totalCount)
		{
			var criteria = DataContext.Current().Session().CreateCriteria(typeof(TCriteria));

			var criteria_count = DataContext.Current().Session().CreateCriteria(typeof(TCriteria))
				.SetProjection(Projections.RowCount());
			a_totalCount = criteria_count.UniqueResult<int>();

			return criteria.List<TCriteria>();
		}

		/// <summary>
		/// Matches Name exactly; NHibernate's UniqueResult returns default when no row matches and
		/// throws when more than one does.
		/// </summary>
		public TCriteria FindByName<TCriteria>(string a_name)
		{
			var criteria = DataContext.Current().Session().CreateCriteria(typeof(TCriteria))
				.Add(Restrictions.Eq("Name", a_name));

			return criteria.UniqueResult<TCriteria>();
		}

		public IList<TCriteria> FindByParameters<TCriteria>(string a_name, bool? a_published, bool? a_activated, int? a_start, int? a_records, string a_strSortBy, bool? a_bAscending, out int a_totalCount)
		{
			var criteria = BuildCriteria<TCriteria>(a_name, a_published, a_activated, a_strSortBy, a_bAscending);
			var criteria_count = BuildCriteria<TCriteria>(a_name, a_published, a_activated, null, null).SetProjection(Projections.RowCount());

			// Paging applies only when both start and records are given; if either is missing, the
			// whole filtered list is returned.
			if (a_start.HasValue && a_records.HasValue)
			{
				criteria.SetFirstResult(a_start.Value);
				criteria.SetMaxResults(a_records.Value);
			}

			a_totalCount = criteria_count.UniqueResult<int>();
			return criteria.List<TCriteria>();
		}

		public IList<TCriteria> FindByParameters<TCriteria>(string a_name, bool? a_published, bool? a_activated, int? a_start, int? a_records, string a_strSortBy, bool? a_bAscending, out int a_totalCount, ICollection a_without, ICollection a_with)
		{
			var criteria = BuildCriteria<TCriteria>(a_name, a_published, a_activated, a_strSortBy, a_bAscending);
			var criteria_count = BuildCriteria<TCriteria>(a_name, a_published, a_activated, null, null).SetProjection(Projections.RowCount());

			// A null or empty collection adds no filter; otherwise the same Id restriction goes on
			// both queries so the total matches the list. Both can be combined, e.g. without {2}
			// and with {1,2,3} leaves ids 1 and 3.
			if (a_without != null && a_without.Count > 0)
			{
				criteria.Add(Restrictions.Not(Restrictions.In("Id", a_without)));
				criteria_count.Add(Restrictions.Not(Restrictions.In("Id", a_without)));
			}
			if (a_with != null && a_with.Count > 0)
			{
				criteria.Add(Restrictions.In("Id", a_with));
				criteria_count.Add(Restrictions.In("Id", a_with));
			}

			if (a_start.HasValue && a_records.HasValue)
			{
				criteria.SetFirstResult(a_start.Value);
				criteria.SetMaxResults(a_records.Value);
			}

			a_totalCount = criteria_count.UniqueResult<int>();
			return criteria.List<TCriteria>();
		}

		public IList<TCriteria> FindSubhierarchies<TCriteria>(int a_hierarchyId)
		{
			var criteria = DataContext.Current().Session().CreateCriteria(typeof(TCriteria));
			criteria.Add(Restrictions.Eq("Hierarchy.Id", a_hierarchyId));
			return criteria.List<TCriteria>();
		}

		protected static ICriteria BuildCriteria<TCriteria>(string a_name, bool? a_published, bool? a_activated, string a_strSortBy, bool? a_bAscending)
		{
			var criteria = DataContext.Current().Session().CreateCriteria(typeof(TCriteria));

			// name
			if (!string.IsNullOrEmpty(a_name))
			{
				// A '*' anywhere switches to LIKE with each '*' turned into '%', e.g. "Ma*"
				// matches "Mark"; without a '*' the match is exact.
				if (a_name.Contains("*"))
				{
					criteria.Add(Restrictions.Like("Name", a_name.Replace('*', '%')));
				}
				else
				{
					criteria.Add(Restrictions.Eq("Name", a_name));
				}
			}

			// Published flag
			if (a_published != null)
			{
				// false also matches rows whose Published is NULL, so unset flags count as
				// unpublished; true needs an explicit true.
				if(!a_published.Value)
				{
					var publishEq = Restrictions.Eq("Published", a_published);
					var publishIsNull = Restrictions.IsNull("Published");
					criteria.Add(Restrictions.Or(publishEq, publishIsNull));
				}
				else
					criteria.Add(Restrictions.Eq("Published", a_published));
			}

			// Activated flag
			if (a_activated != null)
			{
				// Same rule as Published: false matches false or NULL, true matches only true.
				if (!a_activated.Value)
				{
					var activatedEq = Restrictions.Eq("Activated", a_activated);
					var activatedIsNull = Restrictions.IsNull("Activated");
					criteria.Add(Restrictions.Or(activatedEq, activatedIsNull));
				}
				else
					criteria.Add(Restrictions.Eq("Activated", a_activated));
			}

			// set order by
			if (!string.IsNullOrEmpty(a_strSortBy))
				criteria.AddOrder(new Order(a_strSortBy, a_bAscending ?? true));

			// The criteria is returned unexecuted so callers can add paging, Id filters or a count
			// projection.
			return criteria;

		}
	}
}

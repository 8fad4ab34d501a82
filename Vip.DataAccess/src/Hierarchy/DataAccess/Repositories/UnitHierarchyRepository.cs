using System;
using System.Collections;
using System.Collections.Generic;
using Hierarchy.DomainModel;
using Hierarchy.DomainModel.IRepositories;
using NHibernate.Criterion;
using RentaRel.Framework.Data;
using RentaRel.Framework.Data.Entities.NHibernate5;

namespace Hierarchy.DataAccess.Repositories
{
	/// <summary>
	/// Unit hierarchies: the common hierarchy lookups plus the unique-id filter and the check of
	/// units shared with other hierarchies.
	/// </summary>
	public class UnitHierarchyRepository : BaseHierarchyRepository<UnitHierarchy>, IUnitHierarchyRepository
	{
		#region IUnitHierarchyRepository Members

		public IList<T> FindByParameters<T>(string a_name, bool? a_published, bool? a_activated, Guid? a_uniqueId, int? a_start, int? a_records, string a_strSortBy, bool? a_bAscending, out int a_totalCount)
		{
			var criteria = BuildCriteria<T>(a_name, a_published, a_activated, a_strSortBy, a_bAscending);
			var criteriaCount = BuildCriteria<T>(a_name, a_published, a_activated, null, null).SetProjection(Projections.RowCount());

			if (a_uniqueId.HasValue)
			{
				criteria.Add(Restrictions.Eq("UniqueId", a_uniqueId.Value));
				criteriaCount.Add(Restrictions.Eq("UniqueId", a_uniqueId.Value));
			}

			if (a_start.HasValue && a_records.HasValue)
			{
				criteria.SetFirstResult(a_start.Value);
				criteria.SetMaxResults(a_records.Value);
			}

			a_totalCount = criteriaCount.UniqueResult<int>();
			return criteria.List<T>();
		}

		/// <summary>
		/// Relations of the hierarchy whose slave unit also stands in one of the given hierarchies
		/// (ids in a_arrHierarchies); an empty list gives no relations.
		/// </summary>
		public IList<T> GetUnitsForMarkHierarchies<T>(int a_hierarchyId, ArrayList a_arrHierarchies)
		{
			if (a_arrHierarchies == null || a_arrHierarchies.Count == 0)
				return new List<T>();

			var slavesInMarked = DetachedCriteria.For<UnitRelation>()
				.Add(Restrictions.In("Hierarchy.Id", a_arrHierarchies))
				.SetProjection(Projections.Property("Slave.Id"));

			return DataContext.Current().Session().CreateCriteria(typeof(T))
				.Add(Restrictions.Eq("Hierarchy.Id", a_hierarchyId))
				.Add(Subqueries.PropertyIn("Slave.Id", slavesInMarked))
				.List<T>();
		}

		#endregion
	}

}

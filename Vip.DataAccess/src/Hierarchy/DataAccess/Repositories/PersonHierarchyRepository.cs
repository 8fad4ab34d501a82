using System;
using System.Collections.Generic;
using Hierarchy.DomainModel;
using Hierarchy.DomainModel.IRepositories;
using NHibernate.Criterion;

namespace Hierarchy.DataAccess.Repositories
{
	/// <summary>
	/// Person hierarchies; the identity provider registers it as the IHierarchyRepository that
	/// both hierarchy services use, the queries taking their entity type from the caller.
	/// </summary>
	public class PersonHierarchyRepository : BaseHierarchyRepository<PersonHierarchy>, IPersonHierarchyRepository
	{
		#region IPersonHierarchyRepository Members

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

		#endregion
	}
}

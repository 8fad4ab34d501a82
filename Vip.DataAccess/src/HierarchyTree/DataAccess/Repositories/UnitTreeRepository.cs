using System;
using HierarchyTree.DomainModel;
using HierarchyTree.DomainModel.IRepositories;
using NHibernate.Criterion;
using RentaRel.Framework.Data;
using RentaRel.Framework.Data.Entities.NHibernate5;

namespace HierarchyTree.DataAccess.Repositories
{
	/// <summary>
	/// Finds one tree unit by any of its identifiers; the given ones must all match.
	/// </summary>
	public class UnitTreeRepository : IUnitTreeRepository
	{
		public Unit FindByParameters(int? a_id, string a_primaryId, Guid? a_uniqueId)
		{
			var criteria = DataContext.Current().Session().CreateCriteria(typeof(Unit));

			if (a_id.HasValue)
				criteria.Add(Restrictions.Eq("Id", a_id.Value));
			if (!string.IsNullOrEmpty(a_primaryId))
				criteria.Add(Restrictions.Eq("PrimaryId", a_primaryId));
			if (a_uniqueId.HasValue)
				criteria.Add(Restrictions.Eq("UniqueId", a_uniqueId.Value));

			return criteria.UniqueResult<Unit>();
		}
	}
}

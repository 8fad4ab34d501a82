using HierarchyTree.DomainModel.IRepositories;
using NHibernate.Criterion;
using RentaRel.Framework.Data;
using RentaRel.Framework.Data.Entities.NHibernate5;

namespace HierarchyTree.DataAccess.Repositories
{
	/// <summary>
	/// Relation lookup for the read-only hierarchy trees.
	/// </summary>
	public class RelationRepository : IRelationRepository
	{
		/// <summary>
		/// The relation placing the slave in the hierarchy; UniqueResult throws if several match.
		/// </summary>
		public T FindByParameters<T>(int a_hierarchyId, int a_slaveUnitId)
		{
			return DataContext.Current().Session().CreateCriteria(typeof(T))
				.Add(Restrictions.Eq("Hierarchy.Id", a_hierarchyId))
				.Add(Restrictions.Eq("Slave.Id", a_slaveUnitId))
				.UniqueResult<T>();
		}
	}
}

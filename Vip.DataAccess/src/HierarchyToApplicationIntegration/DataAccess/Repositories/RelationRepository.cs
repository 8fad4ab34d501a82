/*
 * Finds one entity of a mapped type T by the ids of its Hierarchy and Slave associations, using an
 * NHibernate criteria on the current session.
 */
namespace HierarchyToApplicationIntegration.DataAccess.Repositories
{
    #region References ...

    using HierarchyToApplicationIntegration.DomainModel.IRepositories;
    using NHibernate.Criterion;
    using RentaRel.Framework.Data;
    using RentaRel.Framework.Data.Entities.NHibernate5;

    #endregion
    /// <summary>
    /// Relation Repository
    /// </summary>
    public class RelationRepository : IRelationRepository
    {
        #region Methods

        public T FindByParameters<T>(int a_hierarchy, int a_slave)
        {
            // Gives default(T) when nothing matches; NHibernate throws when several rows match.
            return DataContext.Current().Session().CreateCriteria(typeof(T))
                .Add(Restrictions.Eq("Hierarchy.Id", a_hierarchy))
                .Add(Restrictions.Eq("Slave.Id", a_slave))
                .UniqueResult<T>();
        }

        #endregion
    }
}

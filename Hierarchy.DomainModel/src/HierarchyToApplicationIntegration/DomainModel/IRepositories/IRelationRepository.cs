namespace HierarchyToApplicationIntegration.DomainModel.IRepositories
{
    /// <summary>
    /// Defines what the IRelationRepository need to be able to do with regards to Relation
    /// object.
    /// </summary>
    public interface IRelationRepository
    {
        /// <summary>
        /// Both ids are required ints, so there is no way to ask for a relation without a slave
        /// unit.
        /// </summary>
        T FindByParameters<T>(int a_hierarchyId, int a_slaveUnitId);
    }
}

/*
 * Fills the inherited m_mapper with pairs of a domain type and the version type that records its
 * history. The pairs cover units, unit types, unit relations, unit hierarchies, and the relations
 * and hierarchies of units and persons.
 */
using History.ServiceLayer.Versions;

using Hierarchy.DomainModel;
using Hierarchy.DomainModel.Versions;

namespace Hierarchy.ServiceLayer.Versions
{
    public class HierarchyMapper : BaseModuleMapper
    {
        #region Protected members

        protected override void InitializeMappings()
        {
            // Organization
            m_mapper.Add(typeof(Unit), typeof(UnitVersion));
            m_mapper.Add(typeof(UnitType), typeof(UnitTypeVersion));
            m_mapper.Add(typeof(UnitRelation), typeof(UnitRelationVersion));

            // Hierarchy
            m_mapper.Add(typeof(UnitHierarchy), typeof(UnitHierarchyVersion));

            // Relation
            m_mapper.Add(typeof(HierarchyRelation<Unit>), typeof(UnitHierarchyRelationVersion));
            // Person relations and hierarchies are keyed by the closed generic types
            // Relation<Person> and Hierarchy<Person>.
            m_mapper.Add(typeof(Relation<Person>), typeof(PersonRelationVersion));
            m_mapper.Add(typeof(Hierarchy.DomainModel.Hierarchy<Person>), typeof(PersonHierarchyVersion));            
        }

        #endregion Protected members
    }
}

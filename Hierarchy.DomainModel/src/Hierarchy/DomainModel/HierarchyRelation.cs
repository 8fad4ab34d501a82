/*
 * Links a subordinate hierarchy (Slave) beneath an element (Master) of a parent hierarchy
 * (Hierarchy), with audit stamps. Master stays publicly settable, and Hierarchy.SetSuperior
 * reassigns it in place.
 */
using System;
using AuditListener;

namespace Hierarchy.DomainModel
{
    public abstract class HierarchyRelation<T> : BaseDomainObject, IAuditEntity where T : HierarchyElement<T>
    {
        #region properties

        public virtual Int32 Creator { get; set; }

        public virtual DateTime? Created { get; set; }

        public virtual Int32 Modifier { get; set; }

        public virtual DateTime? Modified { get; set; }

        public virtual Hierarchy<T> Hierarchy { get; protected set; }

        public virtual T Master { get; set; }

        public virtual Hierarchy<T> Slave { get; protected set; }

        #endregion

        #region ctor

        public HierarchyRelation()
        {
        }

        public HierarchyRelation(Hierarchy<T> a_hierarchy, T a_master, Hierarchy<T> a_slave)
        {
            Hierarchy = a_hierarchy;
            Master = a_master;
            Slave = a_slave;
        }
        #endregion
        /// <summary>
        /// Restores the Id and both hierarchies from imported data; Master is not touched here.
        /// </summary>
        public virtual void SetImportedValues(Int32 a_id, Hierarchy<T> a_hierarchyMaster, Hierarchy<T> a_subHierarchy)
        {
            Id = a_id;
            Hierarchy = a_hierarchyMaster;
            Slave = a_subHierarchy;
        }

    }
}

using System;
using AuditListener;

namespace Hierarchy.DomainModel
{
    /// <summary>
    /// Represents a hirearchy relation
    /// </summary>
    public abstract class Relation<T> : BaseDomainObject, IAuditEntity where T : HierarchyElement<T>
    {
        #region ctor

        protected Relation()
        {
        }

        /// <summary>
        /// A null master makes this a root relation of the hierarchy.
        /// </summary>
        public Relation(Hierarchy<T> a_hierarchy, T a_master, T a_slave)
        {
            Hierarchy = a_hierarchy;
            Master = a_master;
            Slave = a_slave;
        }
        #endregion

        #region Mandatory Properites

        /// <summary>
        /// The hierarchy the UnitRelation is in.
        /// </summary>
        public virtual Hierarchy<T> Hierarchy { get; protected set; }

        /// <summary>
        /// Gets the master.
        /// </summary>
        public virtual T Master { get; set; }

        /// <summary>
        /// Gets the slave.
        /// </summary>
        public virtual T Slave { get; protected set; }

        /// <summary>
        /// Gets the path.
        /// </summary>
        public virtual string Path { get; protected set; }
        #endregion

        #region Implementation of IHierarchyElement

        /// <summary>
        /// Creator is mandatory for IHierarchyElement objects.
        /// </summary>
        public virtual Int32 Creator { get; set; }

        /// <summary>
        /// Created... same.
        /// </summary>
        public virtual DateTime? Created { get; set; }

        /// <summary>
        /// Modifier... same.
        /// </summary>
        public virtual Int32 Modifier { get; set; }

        /// <summary>
        /// Modified... same.
        /// </summary>
        public virtual DateTime? Modified { get; set; }

        #endregion

        /// <summary>
        /// Overwrites id and every end with imported values; it keeps no list in step with them.
        /// </summary>
        public virtual void UpdateImportedData(int a_id, Hierarchy<T> a_hierarchy, T a_master, T a_slave)
        {
            Id = a_id;
            Hierarchy = a_hierarchy;
            Master = a_master;
            Slave = a_slave;
        }

    }
}

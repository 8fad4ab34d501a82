using System;

using AuditListener;

namespace History.DomainModel
{
    /// <summary>
    /// Base class for audited versions; the audit listener fills Creator, Created, Modifier and
    /// Modified when the version is stored.
    /// </summary>
    public abstract class VersionObject : IAuditEntity
    {
        #region Constructor

        /// <summary>
        /// Base constructor of VersionObject class.
        /// </summary>
        public VersionObject()
        {
            // Starts as Undefined until a store operation sets it to create or update.
            OperationType = Operation.Undefined;
        }

        #endregion
        #region Properties

        /// <summary>
        /// Id of version object.
        /// </summary>
        public virtual int Id { get; set; }
        /// <summary>
        /// Id of actor who created initial version of particular entity (value is set when 
        /// this initial version is stored into DB).
        /// </summary>
        public virtual int Creator { get; set; }
        /// <summary>
        /// Date and time of creation of initial version of particular entity (value is set when this initial version is 
        /// stored into DB). Initially it is not set - null.
        /// </summary>
        public virtual DateTime? Created { get; set; }
        /// <summary>
        /// Id of actor who created last version of particular entity (value is set when this version is 
        /// stored into DB).
        /// </summary>
        public virtual int Modifier { get; set; }
        /// <summary>
        /// Date and time of creation of last version of particular entity (value is set when this version is 
        /// stored into DB). Initially it is not set - null.
        /// </summary>
        public virtual DateTime? Modified { get; set; }
        /// <summary>
        /// Type of store operation: create or update.
        /// </summary>
        public virtual Operation OperationType { get; set; }
        /// <summary>
        /// Id of parent object. In the case of master version objects set Id of themselves.
        /// </summary>
        public virtual object ParentId { get; set; }
        #endregion
        #region Public Operations
        /// <summary>
        /// Sets operation type.
        /// </summary>
        public virtual void SetOperationType(Operation a_type)
        {
            // Callers set this before storing so the audit listener can tell a create from an
            // update.
            OperationType = a_type;
        }
        /// <summary>
        /// Sets parent version object id.
        /// </summary>
        /// <param name="a_entityId">parent version object id.</param>
        public virtual void SetParent(object a_entityId)
        {
            // ParentId is object, so any key type is accepted; a master version stores its own Id
            // here.
            this.ParentId = a_entityId;
        }
        #endregion
    }
}

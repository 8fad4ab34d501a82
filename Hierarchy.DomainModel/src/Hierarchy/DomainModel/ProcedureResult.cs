/*
 * Abstract base carrying a Report string that only subclasses can set.
 */
using System;

namespace Hierarchy.DomainModel
{
    public abstract class ProcedureResult<T>
    {
        #region Properties

        public virtual String Report { get; protected set; }
        #endregion
    }
}

using System;

namespace AuditListener
{
    /// <summary>
    /// interface IAuditEntity
    /// Provides property for auditing which can be accessed by IAuditEventListener
    /// </summary>
    public interface IAuditEntity
    {
        /// <summary>
        /// Creator and Modifier are plain ints, so an unset value reads as 0 rather than null.
        /// </summary>
        int Creator { get; set; }
        /// <summary>
        /// Unlike the creator fields, the timestamps are nullable, so an entity that was never
        /// stamped holds null here.
        /// </summary>
        DateTime? Created { get; set; }
        int Modifier { get; set; }
        DateTime? Modified { get; set; }
    }
}

/*
 * Read-only accessors that pull identity and display fields from the AggregateDescription an
 * IAggregateHolder carries, so list code can query any row type the same way.
 */
using System.Reactive.Linq;
using RentaRel.archITekt.Sdo.Api;
using RentaRel.archITekt.Sdo.Api.Aggregates;

namespace RentaRel.archITekt.Sdo.Core.AggregateList.ViewModels
{
    public static class AggregateHolderExtensions
    { 
        /// <summary>
        /// No null check here, unlike the accessors below: a holder whose Aggregate is null throws,
        /// so rows must have Aggregate set before they are matched by id.
        /// </summary>
        public static AggregateGlobalId GetUniqueId(this IAggregateHolder holder)
            => holder.Aggregate.GlobalUniqueId;

        public static string GetFullPath(this IAggregateHolder holder)
            => holder.Aggregate?.FullPath;

        public static string GetName(this IAggregateHolder holder)
            => holder.Aggregate?.Name;

        public static string GetDataSpace(this IAggregateHolder holder)
            => holder.Aggregate?.DataSpace;

        public static string GetPreview(this IAggregateHolder holder)
            => holder.Aggregate?.Preview;

        public static string GetRecordPath(this IAggregateHolder holder)
            => holder.Aggregate?.OutputPath;

        /// <summary>
        /// Returned as object; ListBasedModel's Open command unboxes it to Guid.
        /// </summary>
        public static object GetStorageId(this IAggregateHolder holder)
            => holder.Aggregate?.StorageId;    
    }
}

/*
 * Maps six CLR types (string, bool, decimal, long, double, DateTime) to AggregateDataType values.
 * For any other type, one method returns null and the other falls back to String.
 */
using System;
using System.Collections.Generic;
using JetBrains.Annotations;
using RentaRel.archITekt.Sdo.Api.Aggregates;
using VTS2.Core.Utils;

namespace RentaRel.archITekt.Sdo.Core.DataSpaces
{
    public static class NetTypes
    {
        /// <summary>
        /// Values are nullable so that a lookup result can be null-coalesced. Neither int nor Guid
        /// is a key here, so typeof(int) gets no mapping.
        /// </summary>
        private static readonly IReadOnlyDictionary<Type, AggregateDataType?> TypeMapping =
            new Dictionary<Type, AggregateDataType?>
            {
                [typeof(string)] = AggregateDataType.String,
                [typeof(bool)] = AggregateDataType.Boolean,
                [typeof(decimal)] = AggregateDataType.Decimal,
                [typeof(long)] = AggregateDataType.Long,
                [typeof(double)] = AggregateDataType.Double,
                [typeof(DateTime)] = AggregateDataType.DateTime
            };

        [Pure]
        public static AggregateDataType? ToAggregateDataTypeOrNull(Type type) => TypeMapping.GetIfPresent(type);

        [Pure]
        public static AggregateDataType ToAggregateDataTypeOrString(Type type) =>
            TypeMapping.GetIfPresent(type) ?? AggregateDataType.String;
    }
}

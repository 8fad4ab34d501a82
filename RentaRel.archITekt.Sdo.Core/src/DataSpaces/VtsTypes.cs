/*
 * Converts in both directions between AggregateDataType descriptors, CLR types and Vts2Type
 * instances, and checks whether a field spec can hold a required type. TypeMapping supplies
 * factories for the forward direction. VtsMapping keys on exact runtime classes for the reverse
 * direction. Most conversions come as a null-returning variant plus a throwing or String-fallback
 * variant. CLR types are resolved through NetTypes, and their Nullable<> wrapping becomes the
 * mandatory flag.
 */
using System;
using System.Collections.Generic;
using JetBrains.Annotations;
using RentaRel.archITekt.Sdo.Api.Aggregates;
using VTS2.Base.Data;
using VTS2.Base.Data.Types;
using VTS2.Core.Utils;

namespace RentaRel.archITekt.Sdo.Core.DataSpaces
{
    public static class VtsTypes
    {
        /// <summary>
        /// Each entry is a factory, so every lookup invokes a lambda and hands the caller a newly
        /// built Vts2Type. Every decimal gets the same Vts2Decimal(18, 6) construction.
        /// </summary>
        private static readonly IReadOnlyDictionary<AggregateDataType, Func<Vts2Type>> TypeMapping =
            new Dictionary<AggregateDataType, Func<Vts2Type>>
            {
                [AggregateDataType.String] = () => new Vts2String(),
                [AggregateDataType.Boolean] = () => new Vts2Boolean(),
                [AggregateDataType.Decimal] = () => new Vts2Decimal(18, 6),
                [AggregateDataType.Double] = () => new Vts2Double(),
                [AggregateDataType.Long] = () => new Vts2Long(),
                [AggregateDataType.DateTime] = () => new Vts2DateTime(),
                [AggregateDataType.Guid] = () => new Vts2Guid()
            };

        /// <summary>
        /// Looked up with GetType(), so only the exact listed classes match; an instance of a
        /// derived class finds no entry.
        /// </summary>
        private static readonly IReadOnlyDictionary<Type, AggregateDataType?> VtsMapping =
            new Dictionary<Type, AggregateDataType?>
            {
                [typeof(Vts2String)] = AggregateDataType.String,
                [typeof(Vts2Boolean)] = AggregateDataType.Boolean,
                [typeof(Vts2Decimal)] = AggregateDataType.Decimal,
                [typeof(Vts2Double)] = AggregateDataType.Double,
                [typeof(Vts2Long)] = AggregateDataType.Long,
                [typeof(Vts2DateTime)] = AggregateDataType.DateTime,
                [typeof(Vts2Guid)] = AggregateDataType.Guid
            };

        public static Vts2TypeInfo? FromAggregateDataTypeOrNull(this AggregateDataTypeInfo type)
        {
            // The mandatory flag is carried over unchanged from the aggregate info. An unmapped
            // type yields null instead of throwing.
            var vtsType = TypeMapping.GetIfPresent(type.Type)?.Invoke();
            return vtsType is null ? null : new Vts2TypeInfo(vtsType, type.Mandatory);
        }

        public static Vts2TypeInfo FromAggregateDataType(this AggregateDataTypeInfo type) =>
            FromAggregateDataTypeOrNull(type) ?? throw new ArgumentException($"Type {type} is not supported.");

        /// <summary>
        /// The fallback is always a non-mandatory string, whatever the input's Mandatory flag was.
        /// </summary>
        public static Vts2TypeInfo FromAggregateDataTypeOrString(AggregateDataTypeInfo type) =>
            FromAggregateDataTypeOrNull(type) ?? new Vts2TypeInfo(new Vts2String(), false);

        public static Vts2Type? FromAggregateDataTypeOrNull(AggregateDataType name)
        {
            return TypeMapping.GetIfPresent(name)?.Invoke();
        }

        public static Vts2Type FromAggregateDataType(this AggregateDataType name)
        {
            var result = TypeMapping.GetIfPresent(name)?.Invoke();
            return result ?? throw new ArgumentException($"Type {name} is not supported.");
        }

        public static Vts2Type FromAggregateDataTypeOrString(this AggregateDataType name) =>
            FromAggregateDataTypeOrNull(name) ?? new Vts2String();

        [Pure]
        public static AggregateDataTypeInfo? ToAggregateDataTypeOrNull(this Type type)
        {
            // Only Nullable<> marks a type optional. For example, typeof(DateTime?) unwraps to
            // DateTime with mandatory false, giving (DateTime, false). typeof(string) stays
            // mandatory true, because reference types are never Nullable<>.
            var mandatory = true;
            if (type.IsGenericType && type.GetGenericTypeDefinition() == typeof(Nullable<>))
            {
                mandatory = false;
                type = type.GetGenericArguments()[0];
            }

            var result = NetTypes.ToAggregateDataTypeOrNull(type);
            return result is not null ? new AggregateDataTypeInfo(result.Value, mandatory) : null;
        }

        [Pure]
        public static AggregateDataTypeInfo? ToAggregateDataTypeOrNull(this Vts2Type type, bool mandatory)
        {
            var result = VtsMapping.GetIfPresent(type.GetType());
            return result is not null ? new AggregateDataTypeInfo(result.Value, mandatory) : null;
        }

        [Pure]
        public static AggregateDataTypeInfo ToAggregateDataType(this Vts2Type type, bool mandatory)
        {
            var result = VtsMapping.GetIfPresent(type.GetType());
            return result is not null
                ? new AggregateDataTypeInfo(result.Value, mandatory)
                : throw new InvalidOperationException($"Type {type} nie jest wspierany przez SDO.");
        }

        [Pure]
        public static AggregateDataTypeInfo ToAggregateDataType(this Vts2TypeInfo info) =>
            ToAggregateDataType(info.VtsType, info.Mandatory);

        [Pure]
        public static AggregateDataTypeInfo? ToAggregateDataTypeOrNull(this FieldSpec field) =>
            field.Type.ToAggregateDataTypeOrNull(field.Mandatory);

        [Pure]
        public static AggregateDataTypeInfo ToAggregateDataType(this FieldSpec field) =>
            field.Type.ToAggregateDataType(field.Mandatory);

        [Pure]
        public static (bool Result, string? Message) CheckTypeCompatibility(this FieldSpec actualField,
            Vts2TypeInfo requiredType)
        {
            // Here a null reason means compatible, and any non-null reason means incompatible. An
            // empty reason still fails, but adds no detail to the message.
            var reason = actualField.Type.IsAssignableFrom(requiredType.VtsType);
            if (reason is not null)
            {
                // The Lang templates carry %name%, %requiredType% and %actualType% placeholders,
                // which are replaced by plain string substitution.
                var msg = Lang.VtsIncompatibleField
                    .Replace("%name%", actualField.Name)
                    .Replace("%requiredType%", requiredType.VtsType.ToString())
                    .Replace("%actualType%", actualField.Type.ToString());
                return (false, msg + (string.IsNullOrEmpty(reason) ? null : " " + reason + "."));
            }

            // The type check runs first, so a field failing both checks reports only the type
            // mismatch. A mandatory field still satisfies an optional requirement; only an
            // optional field against a mandatory requirement fails here.
            if (!actualField.Mandatory && requiredType.Mandatory)
            {
                return (false,
                    Lang.VtsNullabilityMismatch
                        .Replace("%name%", actualField.Name)
                        .Replace("%requiredType%", requiredType.VtsType.ToString()));
            }

            return (true, null);
        }
    }
}

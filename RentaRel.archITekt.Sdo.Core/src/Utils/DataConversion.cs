/*
 * Converts a value to an aggregate data type. Null succeeds only for a non-mandatory type, and a
 * value already of the target .NET type passes through. Anything else becomes an invariant-culture
 * string and is parsed, so the int 5 for Decimal gives "5" and then 5m. A null parse result means
 * failure.
 */
using System;
using System.Globalization;
using RentaRel.archITekt.Sdo.Api.Aggregates;

namespace RentaRel.archITekt.Sdo.Core.Utils
{
	internal static class DataConversion
	{
		public static bool TryConvert(object? value, AggregateDataTypeInfo dataType, out object? result)
		{
			result = default;

			if (value == null)
			{
				return !dataType.Mandatory;
			}

			if (dataType.ToNetType().IsInstanceOfType(value))
			{
				result = value;
				return true;
			}

			result = DataParsing.ParseOrNull(Convert.ToString(value, CultureInfo.InvariantCulture), dataType);
			return result != null;
		}
	}
}

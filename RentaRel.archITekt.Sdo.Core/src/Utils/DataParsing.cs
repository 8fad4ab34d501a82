/*
 * Parses raw strings into the .NET value for an aggregate data type through a table of per-type
 * parsers. Unparseable text yields null. A null string for a mandatory type, or a type missing
 * from the table, throws ArgumentException.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using RentaRel.archITekt.Sdo.Api.Aggregates;

namespace RentaRel.archITekt.Sdo.Core.Utils
{
	internal static class DataParsing
	{
		public static object? ParseOrNull(string? rawValue, AggregateDataTypeInfo dataType)
		{
			if (rawValue == null)
			{
				if (!dataType.Mandatory)
				{
					return null;
				}

				throw new ArgumentException("Null value is not valid for a non nullable type.");
			}

			if (!Parsers.TryGetValue(dataType.Type, out var parser))
			{
				throw new ArgumentException($"Not supported data type {dataType}.");
			}

			return parser(rawValue);
		}

		/// <summary>
		/// Decimal and Float use the invariant culture with NumberStyles.Number, which accepts a
		/// sign, a '.' decimal point and ',' group separators but no exponent: "1,234.5" gives
		/// 1234.5 and "1e3" gives null. Date and Integer use the current culture and default
		/// styles, so "1,000" fails as an Integer. Integer maps to long, Float to double, and
		/// Varchar returns the text unchanged.
		/// </summary>
		private static readonly IReadOnlyDictionary<AggregateDataType, Func<string, object?>> Parsers =
			new Dictionary<AggregateDataType, Func<string, object?>>
			{
				[AggregateDataType.Boolean] = i => bool.TryParse(i, out var value) ? value : default(bool?),
				[AggregateDataType.Date] = i => DateTime.TryParse(i, out var value) ? value : default(DateTime?),
				[AggregateDataType.Decimal] = i =>
					decimal.TryParse(i, NumberStyles.Number, CultureInfo.InvariantCulture, out var value) ? value : default(decimal?),
				[AggregateDataType.Float] = i =>
					double.TryParse(i, NumberStyles.Number, CultureInfo.InvariantCulture, out var value) ? value : default(double?),
				[AggregateDataType.Guid] = i => Guid.TryParse(i, out var value) ? value : default(Guid?),
				[AggregateDataType.Integer] = i => long.TryParse(i, out var value) ? value : default(long?),
				[AggregateDataType.Varchar] = i => i
			};
	}
}

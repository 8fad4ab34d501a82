using System;

namespace RentaRel.archITekt.Sdo.Core.Trains
{
    public class SdoCustomCode
    {
        public const string Prefix = nameof(Sdo);

        /// <summary>
        /// The name must match a QuantizationDegree member exactly, since Enum.Parse is
        /// case-sensitive here; unknown names throw.
        /// </summary>
        public static DateTime Quantize(DateTime value, string quantization) => Quantize(value, (QuantizationDegree)Enum.Parse(typeof(QuantizationDegree), quantization));

        public static DateTime Quantize(DateTime value, QuantizationDegree quantization) => quantization switch
        {
            QuantizationDegree.Day => QuantizeDaily(value),
            QuantizationDegree.Week => QuantizeWeekly(value),
            QuantizationDegree.Month => QuantizeMonthly(value),
            _ => throw new NotSupportedException()
        };

        /// <summary>
        /// Truncates the given timestamp to DAY granularity (00:00:00.0000).
        /// </summary>
        public static DateTime QuantizeDaily(DateTime dateTime) => dateTime.Date;

        /// <summary>
        /// Truncates the given timestamp to the Monday of the given week.
        /// </summary>
        public static DateTime QuantizeWeekly(DateTime dateTime)
        {
            // Time of day and Kind are carried from the input; only the date part is shifted.
            var date = dateTime.Date;
            // Sunday is mapped to 7 so weeks run Monday to Sunday; a Sunday moves back six days,
            // e.g. Sunday the 14th maps to Monday the 8th.
            int dayOfWeek = date.DayOfWeek is DayOfWeek.Sunday ? 7 : (int)date.DayOfWeek;

            // Using Monday (first day of the week) as the unique period identifier
            return date.AddDays(1 - dayOfWeek);
        }

        /// <summary>
        /// Truncates the given timestamp to the first day of the month.
        /// </summary>
        public static DateTime QuantizeMonthly(DateTime dateTime)
        {
            var date = dateTime.Date;

            // Using the first day of the month as the unique period identifier
            return new DateTime(date.Year, date.Month, 1);
        }
    }
}

using System;

namespace RentaRel.Framework.Utilities
{
    /// <summary>
    /// Small extension checks on DateTime values.
    /// </summary>
    public static class DateTimeExtensions
    {
        /// <summary>
        ///  Checks if the passed date is in leap year
        /// </summary>
        /// <param name="a_value">The Date </param>        
        /// <returns>Determines if this date is in a leap year. </returns>
        public static bool IsLeapYear(this DateTime a_value)
        {       
            // Delegates to the framework leap-year rule by checking whether February has 29 days.
            return DateTime.DaysInMonth(a_value.Year, 2) == 29;
        }

        /// <summary>
        /// Determines whether if date falls on a weekend (i.e., Saturday or Sunday).
        /// </summary>
        /// <param name="a_value">The daytime value to check for weekend.</param>
        public static bool IsWeekend(this DateTime a_value)
        {
            return a_value.DayOfWeek == DayOfWeek.Sunday
                || a_value.DayOfWeek == DayOfWeek.Saturday;
        }

        /// <summary>
        /// Determines whether the date is after the specified a_whenDateTime date.
        /// </summary>
        /// <param name="a_dateTime">The daytime to check.</param>
        /// <param name="a_whenDateTime">The reference daytime to be compared with.</param>
        /// <returns>
        ///   <c>true</c>if a_dateTime is after a_whenDateTime; otherwise, <c>false</c>.
        /// </returns>
        public static bool After(this DateTime a_dateTime, DateTime a_whenDateTime)
        {
            // This is a strict comparison, so equal values return false. Kind is not taken into
            // account.
            return a_dateTime > a_whenDateTime;
        }     
    }
}

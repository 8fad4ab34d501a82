/*
 * Pairs an IANA zone name with a Windows zone name and compares two pairs. IANA names must match
 * exactly. If they do, identical Windows names count as a match, and different Windows names are
 * resolved through TZConvert and count as a match only when their adjustment rules are the same.
 * FromIana derives the Windows name through TZConvert. SystemLocal uses the marker name "Local"
 * for both parts.
 */
using System;
using TimeZoneConverter;

namespace RentaRel.Framework.Environment
{
    class TimeZonePair
    {
        private const string LocalTimeZone = "Local";

        public static readonly TimeZonePair SystemLocal = new TimeZonePair(LocalTimeZone, LocalTimeZone);

        public TimeZonePair(string iana, string windows)
        {
            IanaTimeZone = iana;
            WindowsTimeZone = windows;
        }

        public static bool IsLocal(string name) => name == LocalTimeZone;

        public static TimeZonePair FromIana(string ianaName) => new TimeZonePair(ianaName, TZConvert.IanaToWindows(ianaName));

        public string IanaTimeZone { get; }

        public string WindowsTimeZone { get; }

        public override string ToString() => IanaTimeZone + " + " + WindowsTimeZone;

        public static TimeZoneComparisonResult CompareZones(TimeZonePair first, TimeZonePair second)
        {
            if (second.IanaTimeZone != first.IanaTimeZone) {
                return TimeZoneComparisonResult.Mismatch;
            }
            if (second.WindowsTimeZone == first.WindowsTimeZone) {
                return TimeZoneComparisonResult.Success;
            }
            // TZConvert throws for names it cannot resolve; DbTimeZoneCheck catches that and
            // reports an invalid Windows zone name.
            var firstTz = TZConvert.GetTimeZoneInfo(first.WindowsTimeZone);
            var secondTz = TZConvert.GetTimeZoneInfo(second.WindowsTimeZone);
            return firstTz.HasSameRules(secondTz)
                ? TimeZoneComparisonResult.Success
                : TimeZoneComparisonResult.DifferentRules;
        }
    }
}

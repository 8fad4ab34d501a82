/*
 * Checks that the time zone a database reports matches the application's time zone, and returns an
 * error message or null. TryLoadDbTimeZone opens the connection, reads one row of IANA and Windows
 * zone names from __GETDATEAPP_INFO, and reports whether it loaded them, hit a data error, or
 * should skip the check. FindError turns that result and the TimeZonePair comparison into null for
 * a match or a skipped check, or into a message that starts with the connection name. Connections
 * defined in machine.config, and any connection or query exception, are treated as external and
 * never produce an error.
 */
using System;
using System.Configuration;
using System.Data.SqlClient;
using System.Linq;
using TimeZoneConverter;

namespace RentaRel.Framework.Environment
{
    static class DbTimeZoneCheck
    {
        public static string FindError(ConnectionStringSettings connection, TimeZonePair appTimeZone)
        {
            // dbTimeZoneSettings is only non-null when the status is Loaded, and error is only set
            // when the status is Error.
            var status = TryLoadDbTimeZone(connection, out var dbTimeZoneSettings, out string error);
            switch (status) {
                case TimeZoneLoadResult.Loaded:
                    if (dbTimeZoneSettings == null) {
                        throw new InvalidOperationException("Expected db time zone settings to be present on a successful load result.");
                    }
                    TimeZoneComparisonResult dbComparisonResult;
                    // CompareZones resolves Windows names through TZConvert only when the IANA
                    // names match and the Windows names differ, so only that path can throw here.
                    try {
                        dbComparisonResult = TimeZonePair.CompareZones(appTimeZone, dbTimeZoneSettings);
                    } catch (Exception ex) {
                        return CreateErrorMessage("invalid Windows time zone name: " + ex.Message);
                    }
                    switch (dbComparisonResult) {
                        case TimeZoneComparisonResult.DifferentRules:
                            return CreateErrorMessage("windows zones has different rules");
                        case TimeZoneComparisonResult.Mismatch:
                            // Mismatch passes no details, so the message is the single mismatch
                            // sentence with no " - " suffix.
                            return CreateErrorMessage();
                        case TimeZoneComparisonResult.Success:
                            return null;
                        default:
                            throw new InvalidOperationException($"Unknown result: {dbComparisonResult}.");
                    }
                case TimeZoneLoadResult.ExternalDatabase:
                    return null;
                case TimeZoneLoadResult.Error:
                    return error;
                default:
                    throw new InvalidOperationException($"Unknown status: {status}.");
            }

            // The local function captures connection, dbTimeZoneSettings and appTimeZone and joins
            // the non-empty parts, e.g. "X: Database time zone (A + B) mismatch with system time
            // zone (C + D) - windows zones has different rules".
            string CreateErrorMessage(string details = null) {
                var messages = new[] {
                    $"{connection.Name}: Database time zone ({dbTimeZoneSettings}) mismatch with system time zone ({appTimeZone})",
                    details
                };
                return string.Join(" - ", messages.Where(i => !string.IsNullOrEmpty(i)));
            }
        }

        /// <summary>
        /// Any exception while connecting or querying maps to ExternalDatabase, not Error, so an
        /// unreachable database makes FindError return null.
        /// </summary>
        private static TimeZoneLoadResult TryLoadDbTimeZone(ConnectionStringSettings connection, out TimeZonePair settings, out string error)
        {
            settings = null;
            error = null;

            // A connection string inherited from machine.config is skipped without opening a
            // connection.
            string elementSource = connection.ElementInformation?.Source;
            if (elementSource != null && elementSource.EndsWith("machine.config", StringComparison.OrdinalIgnoreCase)) {
                return TimeZoneLoadResult.ExternalDatabase;
            }

            try {
                using (var conn = new SqlConnection(connection.ConnectionString)) {
                    conn.Open();
                    using (var cmd = new SqlCommand("SELECT name_iana, name_windows FROM __GETDATEAPP_INFO()", conn)) {
                        using (var reader = cmd.ExecuteReader()) {
                            // Only the first row is read; any further rows are ignored.
                            if (!reader.Read()) {
                                error = connection.Name + ": __GETDATEAPP_INFO did not return any value";
                                return TimeZoneLoadResult.Error;
                            }

                            // The "as string" casts yield null for DBNull or non-text columns, so
                            // both cases fall into the invalid-values error below.
                            var iana = reader["name_iana"] as string;
                            var windows = reader["name_windows"] as string;
                            if (string.IsNullOrEmpty(iana) || string.IsNullOrEmpty(windows)) {
                                error = connection.Name + ": __GETDATEAPP_INFO did not return valid text values for iana and windows timezone names.";
                                return TimeZoneLoadResult.Error;
                            }

                            settings = new TimeZonePair(iana, windows);
                            return TimeZoneLoadResult.Loaded;
                        }
                    }
                }
            } catch (Exception) {
                return TimeZoneLoadResult.ExternalDatabase;
            }
        }

        private enum TimeZoneLoadResult
        {
            Loaded,
            ExternalDatabase,
            Error,
        }
    }
}

using System;
using System.Configuration;
using System.Linq;

namespace RentaRel.Framework.Environment
{
  /// <summary>
  /// Holds one TimeZoneInfo, resolved once at construction.
  /// </summary>
  internal class DateTimeWithTimeZone
  {
    /// <summary>
    /// The time zone of the application
    /// </summary>
    public TimeZoneInfo TimeZone { get; }

    public DateTimeWithTimeZone(TimeZonePair destinationTimeZone)
    {
      // The local case uses the machine zone. Otherwise the Windows id must exist on this machine,
      // or FindSystemTimeZoneById throws.
      TimeZone = TimeZonePair.IsLocal(destinationTimeZone.WindowsTimeZone)
        ? TimeZoneInfo.Local
        : TimeZoneInfo.FindSystemTimeZoneById(destinationTimeZone.WindowsTimeZone);
    }

    /// <summary>
    /// Computed from UtcNow, so the machine's own zone does not affect the result.
    /// </summary>
    public DateTime Now => TimeZoneInfo.ConvertTimeFromUtc(DateTime.UtcNow, TimeZone);

    public DateTime ToUniversalTime(DateTime date)
    {
      if (date.Kind == DateTimeKind.Utc)
      {
        return date;
      }

      // disallow specified kinds because they are unclear
      var source = AsUnspecified(date);
      return TimeZoneInfo.ConvertTimeToUtc(source, TimeZone);
    }

    public DateTime ToLocalTime(DateTime date)
    {
      if (date.Kind == DateTimeKind.Local)
      {
        return date;
      }

      // An Unspecified value is read as UTC here. With a zone one hour ahead of UTC, 10:00 becomes
      // 11:00.
      return TimeZoneInfo.ConvertTimeFromUtc(AsUnspecified(date), TimeZone);
    }

    // WARNING retains ticks, safe to call before ToUniversalTime calls that does not support DateTimeKind.Utc
    // do not use for logic-related but output conversions
    private static DateTime AsUnspecified(DateTime date)
    {
      // Only the kind changes and the ticks are kept, so 10:00 Local becomes 10:00 Unspecified.
      return date.Kind == DateTimeKind.Unspecified ? date : new DateTime(date.Ticks,DateTimeKind.Unspecified);
    }
  }

  /// <summary>
  /// Helpers for the application time zone
  /// </summary>
  public static class DateTimeApp
  {
    private static readonly Func<DateTimeWithTimeZone> _provider;

    /// <summary>
    /// Loading waits until first use, so a configuration error is thrown by that call rather than
    /// by type initialization. The lock makes concurrent callers load only once. If loading throws,
    /// instance stays null and the next call tries again.
    /// </summary>
    static DateTimeApp()
    {
      DateTimeWithTimeZone instance = null;
      object loadLock = new object();
      _provider = () =>
      {
        if (instance != null)
        {
          return instance;
        }

        lock (loadLock)
        {
          return instance ?? (instance = LoadDateTimeWithTimeZone());
        }
      };
    }

    /// <summary>
    /// Forces the configuration to be loaded and checked now rather than on first use.
    /// </summary>
    internal static void ForceInit() => _provider();

    public static DateTime Now => _provider().Now;
    /// <summary>
    /// Midnight of the current date in the application zone.
    /// </summary>
    public static DateTime Today => Now.Date;
    public static TimeZoneInfo TimeZone => _provider().TimeZone;
    /// <summary>
    /// Converts DateTime to UTC according to application time zone setting
    /// </summary>
    public static DateTime ToUniversalTimeApp(this DateTime date) => _provider().ToUniversalTime(date);
    /// <summary>
    /// Converts DateTime to Local time according to application time zone setting
    /// </summary>
    public static DateTime ToLocalTimeApp(this DateTime date) => _provider().ToLocalTime(date);
    /// <summary>
    /// Converts DateTime to a file time according to application time zone setting
    /// </summary>
    public static long ToFileTimeApp(this DateTime date) => ToUniversalTimeApp(date).ToFileTimeUtc();

    /// <summary>
    /// Converts DateTime to a UTC file time according to application time zone setting
    /// </summary>
    public static long ToFileTimeUtcApp(this DateTime date) => ToUniversalTimeApp(date).ToFileTimeUtc();

    /// <summary>
    /// Read configuration and parse time zone
    /// </summary>
    internal static DateTimeWithTimeZone LoadDateTimeWithTimeZone()
    {
      var settingsTimeZone = ReadSettingsTimeZone();

      // Any value other than the local marker is read as an IANA zone name.
      var appTimeZone = TimeZonePair.IsLocal(settingsTimeZone) ? TimeZonePair.SystemLocal : TimeZonePair.FromIana(settingsTimeZone);

      // check the connection strings time zone
      var checkDatabasesTimeZoneResults = ConfigurationManager.ConnectionStrings
        .Cast<ConnectionStringSettings>()
        .Where(i => i.ProviderName == "System.Data.SqlClient")
        .Select(i => DbTimeZoneCheck.FindError(i, appTimeZone))
        .Where(i => !string.IsNullOrEmpty(i))
        .ToList();
      if (checkDatabasesTimeZoneResults.Count > 0)
      {
        throw new InvalidTimeZoneException(string.Join(System.Environment.NewLine, checkDatabasesTimeZoneResults));
      }

      // finally return
      return new DateTimeWithTimeZone(appTimeZone);
    }

    internal static string ReadSettingsTimeZone()
    {
      var settingsTimeZone = ConfigurationManager.AppSettings["SystemTimeZone"];
      // A null, empty or whitespace-only value counts as missing.
      if (string.IsNullOrWhiteSpace(settingsTimeZone))
      {
        throw new InvalidTimeZoneException("Missing key 'SystemTimeZone' with IANA time zone in AppSettings");
      }
      return settingsTimeZone;
    }
  }
}

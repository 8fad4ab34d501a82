using System;
using System.Reflection;
using System.Text;

namespace RentaRel.Framework.Validation {
  /// <summary>
  /// Wprowadza Metody do pobierania że Assembly (dllki i exeki) że informacją o wersji.
  /// </summary>
  public static class SuVersioning
  {
    /// <summary>
    /// This cache is reused until the number of loaded assemblies changes. Loads cannot be undone
    /// within an AppDomain, so a changed count is enough to mark the report as stale.
    /// </summary>
    private static string Sm_strLastReport;
    private static int Sm_nLastAssemblyCount;
    /// <summary>
    /// Pozwala wyświetlić w oknie About domniemane wersje wczytanych Assembly tj. dllki i exeki.
    /// </summary>
    public static string LoadedAssembliesReport
    {
      get 
      {
        // Access to the cache is not locked, so two threads may each build the report.
        Assembly[] arAssemblies = AppDomain.CurrentDomain.GetAssemblies();
        if (Sm_nLastAssemblyCount != arAssemblies.Length)
        {
          Sm_strLastReport = CreateAssembliesReport(arAssemblies);
          Sm_nLastAssemblyCount = arAssemblies.Length;
        }
        return Sm_strLastReport;
      }
    }
    /// <summary>
    /// Pozwala pobrać datę i czas kompilacji. Build to liczba dni od 2000-01-01, Revision to liczba sekund od północy podzielona przez 2.
    /// </summary>
    /// <param name="a_assembly"></param>
    /// <returns></returns>
    public static DateTime GetBuildDateTime(this Assembly a_assembly )
    {
      if(a_assembly != null)
        return GetBuildDateTime(a_assembly.GetName().Version);
      throw new ArgumentNullException("a_assembly");
    }
    /// <summary>
    /// Pozwala pobrać datę i czas kompilacji. Build to liczba dni od 2000-01-01, Revision to liczba sekund od północy podzielona przez 2.
    /// </summary>
    /// <param name="a_version"></param>
    /// <returns></returns>
    public static DateTime GetBuildDateTime(this Version a_version)
    {
      if(a_version != null)
      {
        DateTime dtmResult;
        // The build number counts days and the revision counts two-second steps since 2000-01-01.
        // Example: Build 7000 and Revision 21600 give 2019-03-02 12:00:00.
        DateTime dtmFirstDayOfMillenium = new DateTime(2000, 1, 1, 0, 0, 0, 0);
        dtmFirstDayOfMillenium = dtmFirstDayOfMillenium .AddDays(a_version.Build);
        dtmResult = dtmFirstDayOfMillenium.AddSeconds(a_version.Revision * 2);
        // If the date falls in daylight saving time in the current time zone, one hour is added.
        if (TimeZone.IsDaylightSavingTime(dtmResult, TimeZone.CurrentTimeZone.GetDaylightChanges(dtmResult.Year)))
        {
          dtmResult = dtmResult.AddHours(1);
        }
        return dtmResult;
      }
      throw new ArgumentNullException("a_version");
    }
    /// <summary>
    /// Pozwala pobrać datę i czas kompilacji. Build to liczba dni od 2000-01-01, Revision to liczba sekund od północy podzielona przez 2.
    /// </summary>
    /// <param name="a_assembly"></param>
    /// <returns>Formatted datetime string</returns>
    public static string GetBuildDateTimeString( this Assembly a_assembly )
    {
      if (a_assembly != null)
        return GetBuildDateTimeString(a_assembly.GetName().Version);
      throw new ArgumentNullException("a_assembly");
    }
    /// <summary>
    /// Pozwala pobrać datę i czas kompilacji. Build to liczba dni od 2000-01-01, Revision to liczba sekund od północy podzielona przez 2.
    /// </summary>
    /// <param name="a_version"></param>
    /// <returns>Formatted datetime string</returns>
    public static string GetBuildDateTimeString(this Version a_version)
    {
      DateTime dtmVersion = GetBuildDateTime(a_version);
      // Uses the current culture's short date and time formats, followed by the raw version text
      // in parentheses.
      return string.Format("{0} {1} ({2})", dtmVersion.ToShortDateString(), dtmVersion.ToShortTimeString(), a_version);
    }
    /// <summary>
    /// Pozwala pobrać datę i czas kompilacji na 6 znaków ([A-Za-Z0-9]).
    /// </summary>
    /// <param name="a_assembly"></param>
    /// <returns></returns>
    public static string GetBuildDateTime6Chars( this Assembly a_assembly )
    {
      if(a_assembly != null)
        return GetBuildDateTime6Chars(a_assembly.GetName().Version);
      throw new ArgumentNullException("a_assembly");
    }
    /// <summary>
    /// Pozwala pobrać datę i czas kompilacji na 6 znaków ([A-Za-Z0-9]).
    /// </summary>
    /// <param name="a_version"></param>
    /// <returns></returns>
    public static string GetBuildDateTime6Chars( this Version a_version )
    {
      // utwórz tablicę z dopuszczalnymi znakami ...
      char[] arChars = "0123456789ABCDEFGHIJKLMNOPQRSTUVWXYZabcdefghijklmnopqrstuvwxyz".ToCharArray();
      // Each date part is used as an index into a 62-character alphabet. Year - 2000 ranges from 0
      // to 61, month from 1 to 12, day from 1 to 31, and hour, minute and second from 0 to 59, so
      // every index is in range.
      DateTime dtmVersion = GetBuildDateTime(a_version);
      // akceptuje daty od 2000-01-01 do 2061-12-31, dla pozostałych zwraca spacje
      if (dtmVersion.Year >= 2000 && dtmVersion.Year < 2062)
      {
        return new string(
          new char[] 
            {
              arChars[dtmVersion.Year - 2000]
              , arChars[dtmVersion.Month]
              , arChars[dtmVersion.Day]
              , arChars[dtmVersion.Hour]
              , arChars[dtmVersion.Minute]
              , arChars[dtmVersion.Second]
            }
          );
      }
      // Six spaces keep the result exactly six characters wide even when the year is outside the
      // range.
      return "      ";
    }
    /// <summary>
    /// Utwórz raport ze wczytanych Assembly i ich własności.
    /// </summary>
    /// <param name="a_assemblies">załączone Assembly</param>
    /// <returns></returns>
    public static string CreateAssembliesReport( Assembly[] a_assemblies )
    {
      var sb = new StringBuilder();
      foreach (var ssemblyCurrent in a_assemblies)
      {
        try { 
          // Reading CodeBase can throw NotSupportedException for some assemblies. In that case the
          // exception message takes its place in the line.
          sb.AppendFormat("{0} {1} {2} \r\n", ssemblyCurrent.GlobalAssemblyCache ? "GAC" : "---", ssemblyCurrent.FullName, ssemblyCurrent.CodeBase);
        }
        catch (NotSupportedException ex)
        {
          sb.AppendFormat("{0} {1} {2} \r\n", ssemblyCurrent.GlobalAssemblyCache ? "GAC" : "---", ssemblyCurrent.FullName, ex.Message);
        }
      }
      // Removes the final "\r\n" so the report has no trailing empty line.
      if (sb.Length > 2)
        sb.Length -= 2;
      return sb.ToString();
    }
  }
}

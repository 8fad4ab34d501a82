/*
 * Keeps details of the last exception in the current user's session: a context dictionary, an id,
 * and the UTC time the id was stored. Each value has one session slot, so each store overwrites
 * the previous value. The getters return null, Guid.Empty or the current UTC time when there is no
 * HTTP context, session or stored value. The store methods need both an HTTP context and a
 * session.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Web;
using RentaRel.BusinessPlatform.Core;


namespace RentaRel.BusinessPlatform.Web.Exceptions
{
  /// <summary>
  /// Klasa w ktorej zapisuje context w którym nastapil wyjatek. 
  /// </summary>
  public static class ExceptionContextManager
  {
    public static void StoreExceptionContext(Dictionary<string, string> a_context)
    {
      HttpContext.Current.Session[LastExceptionContextSessionKey] = a_context;
    }

    public static IReadOnlyDictionary<string, string> GetExceptionContext()
    {
      return HttpContext.Current?.Session?[LastExceptionContextSessionKey] as Dictionary<string, string>;
    }

    public static void StoreExceptionId(Guid a_id)
    {
      HttpContext.Current.Session[LastExceptionIdSessionKey] = a_id;
      HttpContext.Current.Session[LastExceptionDateSessionKey] = DateTime.UtcNow;
    }

    public static Guid GetExceptionId()
    {
      return (Guid)(HttpContext.Current?.Session?[LastExceptionIdSessionKey] ?? Guid.Empty);
    }

    public static DateTime GetExceptionDate()
    {
      // With nothing stored, the current time is returned rather than the time of any exception.
      return (DateTime)(HttpContext.Current?.Session?[LastExceptionDateSessionKey] ?? DateTime.UtcNow);
    }

    public static string ApplicationVersion
    {
      // When the application version equals the platform version, only the version is shown;
      // otherwise it is prefixed by the application name and a space.
      get { return AppProperties.Instance.AppVersion == PlatformVersion.VBPVersion ? AppProperties.Instance.AppVersion : AppProperties.Instance.AppName + " " + AppProperties.Instance.AppVersion; }
    }
    public static string GetFormattedExceptionContextInformation()
    {
      StringBuilder contextInformation = new StringBuilder();
      IReadOnlyDictionary<string, string> exceptionContext = ExceptionContextManager.GetExceptionContext();

      if (exceptionContext == null)
      {
        return string.Empty;
      }

      foreach (KeyValuePair<string, string> item in exceptionContext)
      {
        // Each entry becomes one HTML line: the key, an em-space, then the value in italics,
        // followed by a line break.
        contextInformation.Append(item.Key + ":&emsp;<i>" + exceptionContext[item.Key] + "</i><br/>"); 
      }

      return contextInformation.ToString();
    }

    #region Private

    private const string LastExceptionContextSessionKey = "LastExceptionContext";
    private const string LastExceptionIdSessionKey = "LastExceptionId";
    private const string LastExceptionDateSessionKey = "LastExceptionDate";

    #endregion
  }
}

/*
 * Serializable record of one diagnostic check's outcome, with a factory method for each status;
 * the WithSource variants also fill Source and are visible only inside the assembly.
 */
using System;
using System.Runtime.Serialization;

namespace RentaRel.Framework.Environment.Diagnostics
{
  [Serializable]
  [DataContract(Namespace="http://rentarel.pl/quavazo/environment/diagnostics")]
  public class DiagnosticResult
  {
    [DataMember]
    public string Message { get; set; }

    [DataMember]
    public string Source { get; set; }

    [DataMember]
    public DiagnosticStatus Status { get; set; }

    /// <summary>
    /// Stamped in UTC at construction and not reassignable from outside the class.
    /// </summary>
    [DataMember]
    public DateTime Time { get; private set; }

    /// <summary>
    /// No constructor here sets it; the text formatter reads it to flag checks slower than one
    /// second.
    /// </summary>
    [DataMember]
    public TimeSpan TimeSpan { get; set; }

    public DiagnosticResult()
    {
      Time = DateTime.UtcNow;
    }

    public DiagnosticResult(DiagnosticStatus a_status, string a_message, params object[] a_params) : this()
    {
      // Formatting runs only when arguments are given, so a message with literal braces and no
      // arguments is kept as is, and a null params array also skips formatting. Example:
      // Error("Port {0} closed", 80) gives "Port 80 closed".
      Message = (a_params != null && a_params.Length > 0) ? string.Format(a_message, a_params) : a_message;
      Status = a_status;
    }

    public static DiagnosticResult Ok(string a_message, params object[] a_params)
    {
      return new DiagnosticResult(DiagnosticStatus.Ok, a_message, a_params);
    }

    internal static DiagnosticResult OkWithSource(string a_source, string a_message, params object[] a_params)
    {
      return new DiagnosticResult(DiagnosticStatus.Ok, a_message, a_params)
        {
          Source = a_source
        };
    }

    public static DiagnosticResult Error(string a_message, params object[] a_params)
    {
      return new DiagnosticResult(DiagnosticStatus.Error, a_message, a_params);
    }

    internal static DiagnosticResult ErrorWithSource(string a_source, string a_message, params object[] a_params)
    {
      return new DiagnosticResult(DiagnosticStatus.Error, a_message, a_params)
      {
        Source = a_source
      };
    }

    public static DiagnosticResult Warning(string a_message, params object[] a_params)
    {
      return new DiagnosticResult(DiagnosticStatus.Warning, a_message, a_params);
    }

    internal static DiagnosticResult WarningWithSource(string a_source, string a_message, params object[] a_params)
    {
      return new DiagnosticResult(DiagnosticStatus.Warning, a_message, a_params)
      {
        Source = a_source
      };
    }
  }
}

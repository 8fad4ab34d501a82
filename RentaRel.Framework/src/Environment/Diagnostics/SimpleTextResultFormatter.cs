/*
 * Builds a plain-text diagnostic report. Each result is counted by status, but only problems or
 * slow checks get a line of text, and a summary built from the counts is prepended when the text
 * is read.
 */
using RentaRel.Framework.Environment.Properties;
using System.Text;

namespace RentaRel.Framework.Environment.Diagnostics
{
  public class SimpleTextResultFormatter : IDiagnosticResultFormatter
  {
    readonly StringBuilder m_text = new StringBuilder();

    private int m_errors;
    private int m_warnings;
    private int m_successes;

    public void Append(DiagnosticResult a_dr)
    {
      // Example: an Ok result that took 2.5 s gets a line with its duration, an Ok that took 0.3 s
      // gets none, and a Warning or Error always gets one.
      if (a_dr.Status != DiagnosticStatus.Ok || a_dr.TimeSpan.TotalSeconds > 1)
      {
        m_text.AppendFormat("[{0}] {1}", a_dr.Status, a_dr.Message);
        if (a_dr.TimeSpan.TotalSeconds > 1)
        {
          m_text.AppendFormat(" (przetworzono w czasie: {0})", a_dr.TimeSpan);
        }

        m_text.AppendLine();
      }
      AddToStat(a_dr);
    }

    private void AddToStat(DiagnosticResult result)
    {
      switch (result.Status)
      {
        case DiagnosticStatus.Ok:
          ++m_successes;
          break;

        case DiagnosticStatus.Error:
          ++m_errors;
          break;

        case DiagnosticStatus.Warning:
          ++m_warnings;
          break;
      }
    }

    public string FormattedDiagnostic
    {
      get
      {
        return GetSummary() + m_text;
      }
    }

    /// <summary>
    /// Only the text is cleared; the status counters keep their totals.
    /// </summary>
    public void Clear()
    {
      m_text.Clear();
    }

    private string GetSummary()
    {
      string ending = Resources.BRAKBLEDOW;
      if (m_errors > 0)
      {
        ending = Resources.PODCZASDIAGNOSTYKIWYSTAPILYBLEDY;
      }

      return string.Format(Resources._0KomunikatyWszystkich1Poprawnych2Ostrzezen3Bledow4,
        ending, m_errors + m_warnings + m_successes, m_successes, m_warnings, m_errors);
    }
  }
}

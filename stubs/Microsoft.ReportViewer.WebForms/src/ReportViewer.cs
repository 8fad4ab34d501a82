// Stands in for Microsoft ReportViewer for WebForms (Microsoft.Reporting.WebForms) in remote mode against SQL Server
// Reporting Services. No report server or renderer is rebuilt: the viewer keeps the report's address, credentials and
// the parameters given to it, and renders only a note naming the report it would show.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Security.Principal;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;

namespace Microsoft.Reporting.WebForms
{
  public enum ProcessingMode { Local, Remote }

  public enum ParameterDataType { String, Boolean, DateTime, Integer, Float }

  public interface IReportServerCredentials
  {
    WindowsIdentity ImpersonationUser { get; }
    ICredentials NetworkCredentials { get; }
    bool GetFormsCredentials(out Cookie authCookie, out string userName, out string password, out string authority);
  }

  public class ReportParameter
  {
    public ReportParameter(string name, string value)
    {
      Name = name;
      Values = new List<string> { value };
    }

    public string Name { get; }
    public List<string> Values { get; }
  }

  public class ReportParameterInfo
  {
    public string Name { get; set; }
    public ParameterDataType DataType { get; set; }
    public IList<string> Values { get; set; }
  }

  /// <summary>
  /// A report on the report server. Without a server its parameters are those given to it so far, as text.
  /// </summary>
  public class ServerReport
  {
    private readonly Dictionary<string, ReportParameter> m_parameters = new Dictionary<string, ReportParameter>();

    public Uri ReportServerUrl { get; set; }
    public string ReportPath { get; set; }
    public IReportServerCredentials ReportServerCredentials { get; set; }

    public IList<ReportParameterInfo> GetParameters()
    {
      return m_parameters.Values.Select(p => new ReportParameterInfo { Name = p.Name, DataType = ParameterDataType.String, Values = p.Values }).ToList();
    }

    public void SetParameters(IEnumerable<ReportParameter> parameters)
    {
      foreach (var p in parameters)
        m_parameters[p.Name] = p;
    }
  }

  public class ReportViewer : WebControl
  {
    public ProcessingMode ProcessingMode { get; set; }
    public ServerReport ServerReport { get; } = new ServerReport();

    protected override void RenderContents(HtmlTextWriter writer)
    {
      writer.Write("Report " + HttpUtility.HtmlEncode(ServerReport.ReportPath) + ": no report server in this build.");
    }
  }
}

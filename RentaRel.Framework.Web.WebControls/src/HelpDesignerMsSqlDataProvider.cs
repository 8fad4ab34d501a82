/*
 * Reads and writes help texts per page and control in the HELP_DESIGNER table through whichever
 * ADO.NET provider the configuration names. Every public method goes through Execute, which opens
 * a connection, binds the page parameter and, when given, the control parameter, then runs a
 * callback on the command. Read turns the result rows into HelpDesignerInfo objects, and
 * SetHelpInfo replaces a row by deleting and then inserting.
 */
using System;
using System.Collections.Generic;
using System.Configuration;
using System.Data.Common;
using RentaRel.Framework.Web.Core.Configuration;
using RentaRel.Framework.Web.Core.WebControls;

namespace RentaRel.Framework.Web.WebControls
{
  /// <summary>
  /// Keeps the help texts of page controls in the table HELP_DESIGNER (sql/help_designer.sql), in the
  /// database named by the WebControlConfig element WebSectionHelpDesigner (ConnectionStringName,
  /// DataProvider: the ADO.NET provider's invariant name).
  /// </summary>
  public class HelpDesignerMsSqlDataProvider : IHelpDesignerDataProvider
  {
    /// <summary>
    /// Base query for one page; GetHelpInfo appends the control filter, and GetHelpInfoList uses it
    /// as is.
    /// </summary>
    private const string Columns = "SELECT HD_PAGE_URL, HD_CONTROL_ID, HD_TEXT, HD_URL, HD_TYPE FROM HELP_DESIGNER WHERE HD_PAGE_URL = @page";

    public IHelpDesignerInfo GetHelpInfo(string a_strPageUrl, string a_strControlId)
    {
      var list = Read(Columns + " AND HD_CONTROL_ID = @control", a_strPageUrl, a_strControlId);
      // Null when nothing matches; with several matches the first one read is returned.
      return list.Count == 0 ? null : list[0];
    }

    public IHelpDesignerInfo[] GetHelpInfoList(string a_strPageUrl) => Read(Columns, a_strPageUrl, null).ToArray();

    public void SetHelpInfo(IHelpDesignerInfo a_info)
    {
      // Delete followed by insert replaces the row for the page and control pair. The two
      // statements run on separate connections.
      Execute(c => c.ExecuteNonQuery(), "DELETE FROM HELP_DESIGNER WHERE HD_PAGE_URL = @page AND HD_CONTROL_ID = @control", a_info.PageUrl, a_info.ControlId);
      Execute(c =>
      {
        AddParameter(c, "text", (object)a_info.Text ?? DBNull.Value);
        AddParameter(c, "url", (object)a_info.Url ?? DBNull.Value);
        AddParameter(c, "type", (int)a_info.Type);
        return c.ExecuteNonQuery();
      }, "INSERT INTO HELP_DESIGNER (HD_PAGE_URL, HD_CONTROL_ID, HD_TEXT, HD_URL, HD_TYPE) VALUES (@page, @control, @text, @url, @type)", a_info.PageUrl, a_info.ControlId);
    }

    private List<IHelpDesignerInfo> Read(string a_sql, string a_page, string a_control)
    {
      // Execute returns object, so the list built in the callback is cast back.
      return (List<IHelpDesignerInfo>)Execute(c =>
      {
        var list = new List<IHelpDesignerInfo>();
        using (var reader = c.ExecuteReader())
        {
          while (reader.Read())
          {
            // Text and Url become null for database nulls. HD_TYPE goes through Convert.ToInt32,
            // so any numeric column type maps to HelpType.
            list.Add(new HelpDesignerInfo
            {
              PageUrl = reader.GetString(0),
              ControlId = reader.GetString(1),
              Text = reader.IsDBNull(2) ? null : reader.GetString(2),
              Url = reader.IsDBNull(3) ? null : reader.GetString(3),
              Type = (HelpType)Convert.ToInt32(reader.GetValue(4)),
            });
          }
        }
        return list;
      }, a_sql, a_page, a_control);
    }

    /// <summary>
    /// A reader must be consumed inside a_run, because the command and connection are disposed as
    /// soon as it returns.
    /// </summary>
    private static object Execute(Func<DbCommand, object> a_run, string a_sql, string a_page, string a_control)
    {
      var config = WebControlConfig.Config.WebSectionHelpDesigner;
      var factory = DbProviderFactories.GetFactory(config.DataProvider);
      using (var connection = factory.CreateConnection())
      using (var command = connection.CreateCommand())
      {
        connection.ConnectionString = ConfigurationManager.ConnectionStrings[config.ConnectionStringName].ConnectionString;
        command.CommandText = a_sql;
        AddParameter(command, "page", a_page);
        // The control parameter is bound only when a value is given, for queries that have no
        // @control.
        if (a_control != null)
        {
          AddParameter(command, "control", a_control);
        }
        connection.Open();
        return a_run(command);
      }
    }

    private static void AddParameter(DbCommand a_command, string a_name, object a_value)
    {
      var parameter = a_command.CreateParameter();
      parameter.ParameterName = a_name;
      parameter.Value = a_value;
      a_command.Parameters.Add(parameter);
    }

    private class HelpDesignerInfo : IHelpDesignerInfo
    {
      public string PageUrl { get; set; }
      public string ControlId { get; set; }
      public string Text { get; set; }
      public string Url { get; set; }
      public HelpType Type { get; set; }
    }
  }
}

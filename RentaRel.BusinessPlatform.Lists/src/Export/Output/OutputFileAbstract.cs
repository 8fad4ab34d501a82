using System;
using System.Linq;
using System.Text;

namespace RentaRel.BusinessPlatform.Lists.Export.Output {
  /// <summary>
  /// A file format a list is exported to: <see cref="Prepare"/> writes the list's data into it.
  /// </summary>
  [Serializable]
  public abstract class OutputFileAbstract {
    public string OutputFileName { get; protected set; }

    public string Content { get; protected set; }

    public abstract string MimeType { get; }

    public abstract void Prepare(ListData a_listData);
  }

  /// <summary>
  /// Values separated by semicolons, a header line first; a value holding a separator, quote or line break is quoted.
  /// </summary>
  [Serializable]
  public class CsvOutputFile : OutputFileAbstract {
    public override string MimeType => "text/csv";

    public override void Prepare(ListData a_listData) {
      var text = new StringBuilder();
      text.AppendLine(string.Join(";", a_listData.Columns.Select(a_column => Quote(a_column.Header))));
      foreach (var row in a_listData.Rows) {
        text.AppendLine(string.Join(";", a_listData.Columns.Select(a_column => Quote(Convert.ToString(row[a_column.ColumnName])))));
      }
      Content = text.ToString();
      OutputFileName = (string.IsNullOrEmpty(a_listData.Title) ? "list" : a_listData.Title) + ".csv";
    }

    private static string Quote(string a_value) {
      return a_value.IndexOfAny(new[] { ';', '"', '\r', '\n' }) < 0 ? a_value : "\"" + a_value.Replace("\"", "\"\"") + "\"";
    }
  }
}

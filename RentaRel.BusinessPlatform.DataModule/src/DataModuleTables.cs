using System;
using RentaRel.Framework.Data;

namespace RentaRel.BusinessPlatform.DataModule
{
  /// <summary>
  /// The tables that hold the data elements of data structures: one per structure version, named after it.
  /// </summary>
  public static class DataModuleTables
  {
    /// <summary>
    /// Gets the table of a data structure version ("DM_" and the version id without dashes).
    /// </summary>
    public static string GetTableName(Guid a_versionId)
    {
      return "DM_" + a_versionId.ToString("N").ToUpperInvariant();
    }

    /// <summary>
    /// Gets the table of a data structure version in the context's database.
    /// </summary>
    public static string GetTableName(this IDataContext a_context, Guid a_versionId)
    {
      return GetTableName(a_versionId);
    }
  }
}

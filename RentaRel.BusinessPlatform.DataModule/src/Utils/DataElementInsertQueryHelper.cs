using System;
using RentaRel.VersionServer;

namespace RentaRel.BusinessPlatform.DataModule.Utils
{
  /// <summary>
  /// Builds the command that adds an empty data element to the table of a data structure and gives its id.
  /// </summary>
  public static class DataElementInsertQueryHelper
  {
    public static string GetInsertQuery(Guid a_versionId, IVersionServerContent a_versionServer)
    {
      return "INSERT INTO " + DataModuleTables.GetTableName(a_versionId) + " DEFAULT VALUES RETURNING ID";
    }
  }
}

using System;
using RentaRel.Framework.Data;

namespace RentaRel.BusinessPlatform.DataModule
{
  /// <summary>
  /// What a data structure's elements are stored as: the entity (table) named after the structure.
  /// </summary>
  public class EntityInfo
  {
    public EntityInfo(string a_name)
    {
      Name = a_name;
    }

    public string Name { get; }
  }

  public static class EntityInfoExtensions
  {
    /// <summary>
    /// Gets the entity the elements of the data structure version are stored as in the context's database.
    /// </summary>
    public static EntityInfo GetEntityInfo(this IDataContext a_context, Guid a_structureVersionId)
    {
      return new EntityInfo(a_context.GetTableName(a_structureVersionId));
    }
  }
}

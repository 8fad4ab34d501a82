using System;
using System.Collections;
using System.Collections.Generic;

namespace RentaRel.Framework.Data.Entities
{
  /// <summary>
  /// A data context that keeps mapped entities: reads them by id and writes the changes made to them.
  /// </summary>
  public interface IEntityDataContext : IDataContext
  {
    /// <summary>
    /// Returns the entity of <paramref name="a_type"/> with <paramref name="a_id"/>, or <see langword="null"/>.
    /// </summary>
    object GetById(Type a_type, object a_id);

    /// <summary>
    /// Returns the entities of <paramref name="a_type"/> whose ids are in <paramref name="a_ids"/>; ids of rows that no
    /// longer exist are skipped.
    /// </summary>
    IList GetByIds(Type a_type, IEnumerable a_ids);

    /// <summary>
    /// Stores a new entity.
    /// </summary>
    void Insert(object a_entity);

    /// <summary>
    /// Removes an entity.
    /// </summary>
    void Delete(object a_entity);

    /// <summary>
    /// Writes the changes made to the entities read through the context.
    /// </summary>
    void SubmitChanges();
  }
}

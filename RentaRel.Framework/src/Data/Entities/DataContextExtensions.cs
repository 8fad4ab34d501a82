using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace RentaRel.Framework.Data.Entities
{
  /// <summary>
  /// Entity operations on a data context; the context must be an <see cref="IEntityDataContext"/>.
  /// </summary>
  public static class DataContextExtensions
  {
    #region Reading

    public static T GetById<T>(this IDataContext a_context, object a_id)
    {
      return (T)Entities(a_context).GetById(typeof(T), a_id);
    }

    public static IEnumerable<T> GetByIds<T>(this IDataContext a_context, IEnumerable a_ids)
    {
      return Entities(a_context).GetByIds(typeof(T), a_ids).Cast<T>();
    }

    #endregion

    #region Writing

    public static void Insert(this IDataContext a_context, object a_entity)
    {
      Entities(a_context).Insert(a_entity);
    }

    public static void Delete(this IDataContext a_context, object a_entity)
    {
      Entities(a_context).Delete(a_entity);
    }

    /// <summary>
    /// Removes the entity of <typeparamref name="T"/> with <paramref name="a_id"/>; an id without a row is skipped.
    /// </summary>
    public static void DeleteById<T>(this IDataContext a_context, object a_id)
    {
      DeleteById(a_context, typeof(T), a_id);
    }

    /// <summary>
    /// Removes the entity of <typeparamref name="T"/> with <paramref name="a_id"/>, writing the pending changes of the
    /// context first when <paramref name="a_submitChanges"/> is set.
    /// </summary>
    public static void DeleteById<T>(this IDataContext a_context, bool a_submitChanges, object a_id)
    {
      if (a_submitChanges)
        Entities(a_context).SubmitChanges();

      DeleteById(a_context, typeof(T), a_id);
    }

    /// <summary>
    /// Removes the entity of <paramref name="a_type"/> with <paramref name="a_id"/>; an id without a row is skipped.
    /// </summary>
    public static void DeleteById(this IDataContext a_context, Type a_type, object a_id)
    {
      var entity = Entities(a_context).GetById(a_type, a_id);
      if (entity != null)
        Entities(a_context).Delete(entity);
    }

    /// <summary>
    /// Removes the entities of <typeparamref name="T"/> whose ids are in <paramref name="a_ids"/>.
    /// </summary>
    public static void DeleteByIds<T>(this IDataContext a_context, IEnumerable a_ids)
    {
      foreach (var entity in Entities(a_context).GetByIds(typeof(T), a_ids))
        Entities(a_context).Delete(entity);
    }

    public static void SubmitChanges(this IDataContext a_context)
    {
      Entities(a_context).SubmitChanges();
    }

    #endregion

    private static IEntityDataContext Entities(IDataContext a_context)
    {
      var entities = a_context as IEntityDataContext;
      if (entities == null)
        throw new NotSupportedException($"The data context '{a_context.Name}' does not keep entities.");

      return entities;
    }
  }
}

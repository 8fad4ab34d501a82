using System;
using NHibernate;

namespace RentaRel.Framework.Data.Entities.NHibernate5
{
  /// <summary>
  /// NHibernate access to a data context.
  /// </summary>
  public static class DataContextExtensions
  {
    /// <summary>
    /// Returns the NHibernate session of <paramref name="a_context"/>, which must be an <see cref="NHibernateDataContext"/>.
    /// </summary>
    public static ISession Session(this IDataContext a_context)
    {
      var context = a_context as NHibernateDataContext;
      if (context == null)
        throw new NotSupportedException($"The data context '{a_context.Name}' is not an NHibernate data context.");

      return context.Session;
    }
  }
}

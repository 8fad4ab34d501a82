using System;
using System.Data.Entity;

namespace RentaRel.Framework.Data.Entities.Edm6
{
  /// <summary>
  /// Entity Framework 6 access to a data context.
  /// </summary>
  public static class DataContextExtensions
  {
    /// <summary>
    /// Returns the DbContext of <paramref name="a_context"/>, which must be an <see cref="Edm6DataContext"/>.
    /// </summary>
    public static DbContext GetDbContext(this IDataContext a_context)
    {
      var context = a_context as Edm6DataContext;
      if (context == null)
        throw new NotSupportedException($"The data context '{a_context.Name}' is not an Entity Framework 6 data context.");

      return context.DbContext;
    }
  }
}

using System;
using System.Data.Entity;

namespace RentaRel.Framework.Data.Entities.Edm6
{
  /// <summary>
  /// Creates the Entity Framework 6 data contexts of one name, each over a new DbContext of the application's.
  /// </summary>
  public class Edm6DataContextFactory : IDataContextFactory
  {
    private readonly string m_name;
    private readonly Func<DbContext> m_createDbContext;

    public Edm6DataContextFactory(string a_name, Func<DbContext> a_createDbContext)
    {
      m_name = a_name;
      m_createDbContext = a_createDbContext ?? throw new ArgumentNullException(nameof(a_createDbContext));
    }

    public IDataContext CreateDataContext() => new Edm6DataContext(m_name, m_createDbContext());
  }
}

using NHibernate;
using NHibernate.Cfg;

namespace RentaRel.Framework.Data.Entities.NHibernate5
{
  /// <summary>
  /// Creates <see cref="NHibernateDataContext"/>s on the sessions of one session factory.
  /// </summary>
  public class NHibernateDataContextFactory : IDataContextFactory
  {
    private readonly string m_name;
    private readonly ISessionFactory m_sessionFactory;

    /// <summary>
    /// Creates the factory of the default contexts on the session factory registered in <see cref="ObjectBuilder"/>.
    /// </summary>
    public NHibernateDataContextFactory(ISessionFactory a_sessionFactory)
    {
      m_name = DataContext.DefaultName;
      m_sessionFactory = a_sessionFactory;
    }

    /// <summary>
    /// Creates the factory of the contexts named <paramref name="a_name"/>; the session factory is built from
    /// <paramref name="a_configuration"/> once per name and kept by the <see cref="IDataContextFactoryCache"/>.
    /// </summary>
    public NHibernateDataContextFactory(string a_name, global::NHibernate.Cfg.Configuration a_configuration)
    {
      m_name = a_name;
      m_sessionFactory = ObjectBuilder.GetInstance<IDataContextFactoryCache>()
        .GetOrCreate(a_name, a_configuration.BuildSessionFactory);
    }

    /// <summary>
    /// The session writes pending changes on commit and on explicit <c>SubmitChanges</c>, not
    /// before each query (a query run by an event listener in the middle of an insert must not flush that insert).
    /// </summary>
    public IDataContext CreateDataContext()
    {
      var session = m_sessionFactory.OpenSession();
      session.FlushMode = FlushMode.Commit;
      return new NHibernateDataContext(m_name, session);
    }
  }
}

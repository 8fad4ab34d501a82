using System.Collections.Generic;
using System.Linq;

namespace RentaRel.Framework.Data.Configuration
{
  /// <summary>
  /// The named data contexts of the application and the connection strings they use.
  /// </summary>
  public sealed class DataContextSettings
  {
    private static readonly DataContextSettings Sm_settings = new DataContextSettings();

    private DataContextSettings()
    {
    }

    /// <summary>
    /// Gets the application's settings.
    /// </summary>
    public static DataContextSettings GetSettings()
    {
      return Sm_settings;
    }

    /// <summary>
    /// Gets the named contexts; adding a name again replaces its entry.
    /// </summary>
    public DataContextElementCollection Contexts { get; } = new DataContextElementCollection();

    /// <summary>
    /// Gets the name of the connection string a context uses: its entry's, or else the context's own name.
    /// </summary>
    public string GetConnectionStringName(string a_contextName)
    {
      return Contexts.FirstOrDefault(a_element => a_element.Name == a_contextName)?.ConnectionStringName ?? a_contextName;
    }
  }

  /// <summary>
  /// The named data contexts.
  /// </summary>
  public sealed class DataContextElementCollection : IEnumerable<DataContextElement>
  {
    private readonly List<DataContextElement> m_elements = new List<DataContextElement>();

    public void Add(DataContextElement a_element)
    {
      lock (m_elements)
      {
        m_elements.RemoveAll(a_existing => a_existing.Name == a_element.Name);
        m_elements.Add(a_element);
      }
    }

    public IEnumerator<DataContextElement> GetEnumerator()
    {
      lock (m_elements)
        return m_elements.ToList().GetEnumerator();
    }

    System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator() => GetEnumerator();
  }

  /// <summary>
  /// A named data context and the connection string it uses.
  /// </summary>
  public sealed class DataContextElement
  {
    public DataContextElement(string a_name, string a_connectionStringName)
    {
      Name = a_name;
      ConnectionStringName = a_connectionStringName;
    }

    public string Name { get; }

    public string ConnectionStringName { get; }
  }
}

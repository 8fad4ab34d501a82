// Stand-in for the mappings engine (MappingsMechanismBLL, not in the tree).
namespace MappingsMechanismBLL.DataAccess
{
  /// <summary>
  /// Where mappings read and write values, by name.
  /// </summary>
  public abstract class AbstractDataAccess
  {
    /// <summary>
    /// Gets or sets whether each written value is committed at once.
    /// </summary>
    public bool AutoCommit { get; set; } = true;

    /// <summary>
    /// Gets the name mappings use for this data source.
    /// </summary>
    public abstract string ElementDataSource { get; }

    public abstract object GetValue(string a_name);

    public abstract void SetValue(string a_name, object a_value);

    public virtual void Commit()
    {
    }
  }
}

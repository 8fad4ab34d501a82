namespace RentaRel.Framework.Data
{
  /// <summary>
  /// Creates the data contexts of one name; registered in <see cref="ObjectBuilder"/> under that name.
  /// </summary>
  public interface IDataContextFactory
  {
    /// <summary>
    /// Creates a new data context.
    /// </summary>
    IDataContext CreateDataContext();
  }
}

namespace RentaRel.BusinessPlatform.DataModule.DataAccess
{
  /// <summary>
  /// Access to the data elements of the current unit of work.
  /// </summary>
  public interface IDataAccess
  {
    /// <summary>
    /// Drops what was read, so later reads see the database as it is now.
    /// </summary>
    void Refresh();
  }

  /// <summary>
  /// Creates data accesses.
  /// </summary>
  public interface IDataAccessFactory
  {
    IDataAccess Create();
  }
}

using RentaRel.archITekt.Core.Data;

namespace RentaRel.BusinessPlatform.DataModule.DataAccess
{
  /// <summary>
  /// Access to the data elements of the current unit of work.
  /// </summary>
  public interface IDataAccess
  {
    /// <summary>
    /// Whether a save or delete is written at once; otherwise it waits for <see cref="Commit"/>.
    /// </summary>
    bool AutoCommit { get; set; }

    void Save(IDataElement a_element);

    void Delete(IDataElement a_element);

    /// <summary>
    /// Writes the saves and deletes made since the last commit.
    /// </summary>
    void Commit();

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

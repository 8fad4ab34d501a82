namespace RentaRel.Framework.Data
{
  /// <summary>
  /// A factory that serves several data contexts and is told which one to create (its settings are looked up by
  /// name).
  /// </summary>
  public interface INamedDataContextFactory : IDataContextFactory
  {
    IDataContext CreateDataContext(string a_name);
  }
}

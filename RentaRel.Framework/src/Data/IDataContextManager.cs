namespace RentaRel.Framework.Data
{
  /// <summary>
  /// Decides which data context is current for a name (per scope, request, operation…); registered in
  /// <see cref="ObjectBuilder"/> under the name of the contexts it manages.
  /// </summary>
  public interface IDataContextManager
  {
    /// <summary>
    /// Returns the current data context of <paramref name="a_name"/>, creating it through the
    /// <see cref="IDataContextFactory"/> of that name when there is none yet.
    /// </summary>
    IDataContext GetDataContext(string a_name);
  }
}

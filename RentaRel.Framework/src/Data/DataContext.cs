namespace RentaRel.Framework.Data
{
  /// <summary>
  /// Entry point to the current data contexts: the <see cref="IDataContextManager"/> registered under a name gives
  /// the current context of that name.
  /// </summary>
  public static class DataContext
  {
    /// <summary>
    /// The name of the default data context.
    /// </summary>
    public const string DefaultName = "Default";

    /// <summary>
    /// Returns the current data context of <paramref name="a_name"/>.
    /// </summary>
    public static IDataContext Current(string a_name = DefaultName)
    {
      return ObjectBuilder.GetInstance<IDataContextManager>(a_name).GetDataContext(a_name);
    }
  }
}

namespace RentaRel.BusinessPlatform.DataModule.DataAccess.Impl
{
  public static class DataAccessExtensions
  {
    /// <summary>
    /// Makes the next reads see the stored data. The table data access keeps no loaded elements between reads (each
    /// read queries its table on the current data context), so there is nothing to drop.
    /// </summary>
    public static void ReloadDataContext()
    {
    }
  }
}

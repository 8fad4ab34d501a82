using System.Data;

namespace RentaRel.Framework.Data
{
  /// <summary>
  /// A data context over an ADO.NET connection: commands run on <see cref="IDataContext.GetConnection"/>, within
  /// <see cref="Transaction"/> when one is open.
  /// </summary>
  public interface IConnectionDataContext : IDataContext
  {
    /// <summary>
    /// Gets the open ADO.NET transaction, or <see langword="null"/>.
    /// </summary>
    IDbTransaction Transaction { get; }
  }
}

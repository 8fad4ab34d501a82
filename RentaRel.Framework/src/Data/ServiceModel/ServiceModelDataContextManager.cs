using System.ServiceModel;

namespace RentaRel.Framework.Data.ServiceModel
{
  /// <summary>
  /// Gives the contexts of the service call in progress (a service marked <see cref="HasDataContextAttribute"/>
  /// runs each call in a scope of its own); none outside a service call.
  /// </summary>
  public class ServiceModelDataContextManager : IDataContextManager
  {
    private readonly SimpleDataContextManager m_manager = new SimpleDataContextManager();

    public IDataContext GetDataContext(string a_name)
    {
      return OperationContext.Current == null ? null : m_manager.GetDataContext(a_name);
    }
  }
}

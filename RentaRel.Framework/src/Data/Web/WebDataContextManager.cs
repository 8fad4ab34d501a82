using System.Web;

namespace RentaRel.Framework.Data.Web
{
  /// <summary>
  /// Gives the contexts of the web request in progress; none outside a request.
  /// </summary>
  public class WebDataContextManager : IDataContextManager
  {
    private readonly SimpleDataContextManager m_manager = new SimpleDataContextManager();

    public IDataContext GetDataContext(string a_name)
    {
      return HttpContext.Current == null ? null : m_manager.GetDataContext(a_name);
    }
  }
}

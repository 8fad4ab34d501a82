using System.Web.UI;
using System.Web.UI.WebControls;

namespace RentaRel.Framework.Web
{
  /// <summary>
  /// Base of the kit's composite controls.
  /// </summary>
  public abstract class BaseWebControl : CompositeControl, INamingContainer
  {
  }
}

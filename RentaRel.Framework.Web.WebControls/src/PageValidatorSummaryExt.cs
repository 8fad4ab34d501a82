using System.Web.UI.WebControls;

namespace RentaRel.Framework.Web.WebControls
{
  /// <summary>
  /// The page's validation summary, listing the messages of the failed validators.
  /// </summary>
  public class PageValidatorSummaryExt : ValidationSummary
  {
  }
}

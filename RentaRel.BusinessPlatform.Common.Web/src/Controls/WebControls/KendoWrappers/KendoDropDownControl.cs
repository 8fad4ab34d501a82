/*
 * Base class for drop-down wrappers that adds a client close handler before the shared pre-render.
 */
using Newtonsoft.Json.Linq;

namespace RentaRel.BusinessPlatform.Common.Web.Controls.WebControls.KendoWrappers
{
  public abstract class KendoDropDownControl : KendoBaseControl
  {
    protected override void KendoPreRender()
    {
      // Cancels closing while ArchITect.Events.Is('scroll') returns true.
      Arguments["close"] = new JRaw("function(e) { ArchITect.Events.Is('scroll') && e.preventDefault(); }");
      base.KendoPreRender();
    }
  }

}

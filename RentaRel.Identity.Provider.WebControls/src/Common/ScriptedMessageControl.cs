using RentaRel.Framework.Web.Utility;

namespace RentaRel.Identity.Provider.WebControls.Common
{
	public class ScriptedMessageControl : NavigableMessageControl
	{
		/// <summary>
		/// Event handler for <see cref="E:System.Web.UI.Control.PreRender"/> event.
		/// Registers control script and CSS styles.
		/// </summary>
		/// <param name="e">Event args.</param>
		protected override void OnPreRender(System.EventArgs e)
		{
			base.OnPreRender(e);
			ControlUtility.RegisterClientScript(this);
			ControlUtility.RegisterCss(this);
		}
	}
}

/*
 * Lets a control take either a given style string or a style chosen by its ControlState.
 */
using RentaRel.BusinessPlatform.Forms.Web.FormControls;

namespace RentaRel.BusinessPlatform.Forms.Web.Interfaces {

	public interface IStyleProvider {
		void SetStyle(string a_style);
		void SetStateDependentStyle(ControlState a_state);
	}
}

/*
 * Chooses between UpdatePanel and IFrame, with implicit values 0 and 1.
 */
namespace RentaRel.Framework.Web.Core.WebControls
{
	public enum eAjaxType
	{
		UpdatePanel,
		IFrame
	}
}

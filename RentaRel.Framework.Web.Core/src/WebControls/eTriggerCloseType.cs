/*
 * Implicit values DEFAULT 0, MOUSEOUT 1, CLICK 2; IPageLayout.SlideTriggerClose uses this type.
 */
namespace RentaRel.Framework.Web.Core.WebControls
{
	public enum eTriggerCloseType
	{
		DEFAULT,
		MOUSEOUT,
		CLICK
	}
}

/*
 * Implicit values DEFAULT 0 through MOUSEOVER 3; both layout interfaces use it for
 * SlideTriggerOpen.
 */
namespace RentaRel.Framework.Web.Core.WebControls
{
	public enum eTriggerOpenType
	{
		DEFAULT,
		CLICK,
		DOUBLE_CLICK,
		MOUSEOVER
	}
}

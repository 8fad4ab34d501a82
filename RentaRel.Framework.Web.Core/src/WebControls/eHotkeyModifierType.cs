/*
 * Implicit values DEFAULT 0 through CTRL_SHIFT 3; an unset field holds DEFAULT.
 */
namespace RentaRel.Framework.Web.Core.WebControls
{
	public enum eHotkeyModifierType
	{
		DEFAULT,
		CTRL,
		SHIFT,
		CTRL_SHIFT
	}
}

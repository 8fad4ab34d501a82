/*
 * Implicit values NORTH 0, SOUTH 1, WEST 2, EAST 3 and CENTER 4.
 */
namespace RentaRel.Framework.Web.Core.WebControls
{
	public enum ePanelType
	{
		NORTH,
		SOUTH,
		WEST,
		EAST,
		CENTER
	}
}

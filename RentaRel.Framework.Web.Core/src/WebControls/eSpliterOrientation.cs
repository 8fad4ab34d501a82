/*
 * HORIZONTAL is 0, so an unset field holds it; VERTICAL is 1.
 */
namespace RentaRel.Framework.Web.Core.WebControls
{
	public enum eSpliterOrientation
	{
		HORIZONTAL,
		VERTICAL
	}
}

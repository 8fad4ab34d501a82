/*
 * Explicit values NONE 0, SLIDE 1, DROP 2, SCALE 3; an unset field is NONE.
 */
namespace RentaRel.Framework.Web.Core.WebControls
{
	public enum eFxNameType
	{
		NONE = 0,
		SLIDE = 1,
		DROP = 2,
		SCALE = 3
	}
}

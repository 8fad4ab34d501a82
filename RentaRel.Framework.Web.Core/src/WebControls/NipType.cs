/*
 * Two members with implicit values: PhysicalSubject is 0 and LawSubject is 1.
 */
namespace RentaRel.Framework.Web.Core.WebControls
{
	public enum NipType
	{
		PhysicalSubject,
		LawSubject
	}
}

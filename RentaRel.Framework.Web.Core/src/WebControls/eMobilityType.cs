namespace RentaRel.Framework.Web.Core.WebControls
{
	/// <summary>
	/// Typ wyswietalnia elementu przy mobilnym przenoszeniu.
	/// </summary>
	public enum eMobilityType
	{
		/// <summary>
		/// What is shown while dragging: the element, a copy or a ghost outline.
		/// </summary>
		Original,
		Copy,
		Ghost
	}
}

namespace RentaRel.Framework.Web.Core.WebControls
{
	/// <summary>
	/// Pozycjonowanie kontrolki zamykającej okno tooltipa.
	/// </summary>
	public enum eTooltipClosePosition
	{
		/// <summary>
		/// Widget zamykający okno tooltipa znajduje się w jego dolnej 
		/// części.
		/// </summary>
		BOTTOM,
		/// <summary>
		/// Widget zamykający okno tooltipa znajduje się w jego tytule.
		/// </summary>
		TITLE,
		/// <summary>
		/// Widget zamykający okno tooltipa znajduje się w jego górne 
		/// części.
		/// </summary>
		TOP
    }
}

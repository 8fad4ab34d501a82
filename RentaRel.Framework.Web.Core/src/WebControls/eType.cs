namespace RentaRel.Framework.Web.Core.WebControls
{
    /// <summary>
    /// Typ komponentu.
    /// </summary>
    public enum eType
	{
        /// <summary>
        /// Poziomy.
        /// </summary>
        Horizontal = 0,
        /// <summary>
        /// Pionowy.
        /// </summary>
        Vertical 
	}
}

namespace RentaRel.Framework.Web.Core.WebControls
{
	/// <summary>
	/// Enumerator wskaznika na metode, ktora bedzie renderowac PreReder kontrolki UpdatePanel podczas generowania
	/// odpowidzi z serwera.
	/// </summary>
	public delegate void UpdatePanelPreRenderHandler();
}

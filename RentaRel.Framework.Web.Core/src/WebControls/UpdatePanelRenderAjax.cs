namespace RentaRel.Framework.Web.Core.WebControls
{
	/// <summary>
	/// Enumerator wskaznika na metode, ktora bedzie wywolana w trakcie wykonywania operacji asynchronicznych.
	/// </summary>
	public delegate bool UpdatePanelRenderAjax();
}

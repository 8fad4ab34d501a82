namespace RentaRel.Framework.Web.Core.WebControls
{
	/// <summary>
	/// Interfejs kontrolki wsparcia dla tworzenia zestawu narzędzi.
	/// </summary>
	public interface IToolbox
		: IToolboxMethod
	{
		/// <summary>
		/// Pobiera lub ustawia minimalną wysokość Toolbox'a.
		/// </summary>
		int MinHeight 
		{ 
			// Minimum height in pixels; the box does not shrink below it.
			get;
			set; 
		}
	}
}

namespace RentaRel.Framework.Web.Core.WebControls
{
	/// <summary>
	/// Interfejs metod daoptowanych do pracy tooltipa.
	/// </summary>
	public interface ITooltipMethod
	{
		/// <summary>
		/// Generuje kod na kontroling identyfikatora tooltip'a jako wyświetlony.
		/// </summary>
		/// <param name="a_TargetControlId">Identyfikator kontrolki.</param>
		/// <returns>
		/// Treść wygenerowanego kodu.
		/// </returns>
		string ClientShowAvailable(string a_TargetControlId);
		/// <summary>
		/// Generuje kod na kontroling identyfikatora tooltip'a jako ukrytego.
		/// </summary>
		/// <param name="a_TargetControlId">Identyfikator kontrolki.</param>
		/// <returns>
		/// Treść wygenerowanego kodu.
		/// </returns>
		string ClientHideAvailable(string a_TargetControlId);
	}
}

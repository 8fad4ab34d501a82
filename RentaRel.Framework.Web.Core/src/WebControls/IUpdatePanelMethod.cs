namespace RentaRel.Framework.Web.Core.WebControls
{
	/// <summary>
	/// Interfejs metod dla kontrolki <see cref="IUpdatePanel"/>.
	/// </summary>
	public interface IUpdatePanelMethod
	{
		/// <summary>
		/// Pobiera wartość kodu JavaScript wywołującego metodę odświeżenia kontrolki
		/// <see cref="IUpdatePanel"/>.
		/// </summary>
		string ClientRefreshMethod { get; }
	}
}

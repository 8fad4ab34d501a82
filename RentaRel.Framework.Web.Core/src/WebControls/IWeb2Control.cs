namespace RentaRel.Framework.Web.Core.WebControls
{
	/// <summary>
	/// Interface dla kontrolek zachowujących się jak instancje klas, gdzie <see cref="IWeb2Control{T}" /> 
	/// posiada jako argument instancję klasy odpowiadającej za jej wygląd i działanie.
	/// </summary>
	/// <typeparam name="T">Instancja klasy.</typeparam>
	public interface IWeb2Control<T>
	{
		/// <summary>
		/// Pobiera lub ustawia instancję klasy.
		/// </summary>
		T Instance { get; set; }
	}
}

using System;

namespace RentaRel.BusinessPlatform.Common.Web.Controls.Navigation
{
	/// <summary>
	/// Klasa NavigationException stanowi implementację wyjatku związanego z nawigacją.
	/// </summary>
	[Serializable]
	public class NavigationException : Exception
	{
		/// <summary>
		/// Konstruktor klasy NavigationException.
		/// </summary>
		/// <param name="message">Tekst komunikatu.</param>
		/// <param name="inner">Inner exception.</param>
		public NavigationException( string message, Exception inner) : base(message, inner) {}

		/// <summary>
		/// Konstruktor klasy NavigationException.
		/// </summary>
		/// <param name="info">Informacja o wyjątku.</param>
		/// <param name="context">Kontekst strumieniowania obiektu.</param>
		protected NavigationException( System.Runtime.Serialization.SerializationInfo info,
			System.Runtime.Serialization.StreamingContext context) : base(info, context) {}

		/// <summary>
		/// Konstruktor klasy NavigationException.
		/// </summary>
		/// <param name="message">Tekst komunikatu.</param>
		public NavigationException( string message ) : base( message ) {}

		/// <summary>
		/// Konstruktor klasy NavigationException.
		/// </summary>
		public NavigationException() : base() {}
	}
}

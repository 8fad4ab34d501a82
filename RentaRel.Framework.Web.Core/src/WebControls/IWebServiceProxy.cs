using System;
using System.Web.UI;

namespace RentaRel.Framework.Web.Core.WebControls
{
	/// <summary>
	/// Settings for a proxy that calls server classes asynchronously. Classpath names the class
	/// serving the content and HandlingUri the page handling the calls.
	/// </summary>
	public interface IWebServiceProxy
		: IWebServiceProxyMethod
	{
		/// <summary>
		/// Pobiera lub ustawia nazwę klasy odpowiadającej za zawartość do kontrolki.
		/// </summary>
		string Classpath { get; set; }
		/// <summary>
		/// Pobiera lub ustawia nazwę strony zawierającej pliki asynchroniczne.
		/// </summary>
		Uri HandlingUri { get; set; }
		/// <summary>
		/// Pobiera lub ustawia wartość mówiącą czy wartości sesyjne mają być dostępne
		/// wyłącznie do odczytu.
		/// </summary>
		bool ShadowMode { get; set; }
		/// <summary>
		/// Pobiera lub ustawia wartość mówiącą czy do wykonania asynchronicznych poleceń
		/// należy przetwarzać zapytania zgodnie ze standardem HTTP/1.0.
		/// </summary>
		bool UnsafeCalls { get; set; }
		/// <summary>
		/// When true, the user-set HandlingUri is always used for calls.
		/// </summary>
		bool ForceUserUrl { get; set; }
	}
}

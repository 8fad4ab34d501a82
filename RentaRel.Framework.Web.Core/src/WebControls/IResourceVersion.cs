using System;

namespace RentaRel.Framework.Web.Core.WebControls
{
	/// <summary>
	/// Interface kontroli śledząca działanie licznika wersji w adresie URL.
	/// </summary>
	public interface IResourceVersion
	{
		/// <summary>
		/// Pobiera wartość odpowiadającą za ćwiczenie wersji przy uniknięciu 
		/// rezydualnej zawartości w cache przegladarki.
		/// </summary>
		string Version { get;}
	}
}

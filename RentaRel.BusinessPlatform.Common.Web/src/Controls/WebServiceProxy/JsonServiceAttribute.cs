using System;

namespace RentaRel.BusinessPlatform.Common.Web.Controls.WebServiceProxy
{
	/// <summary>
	/// Adnotacja oznaczająca klasę jako klasa serwisu json'owego.
	/// </summary>
	[AttributeUsage(AttributeTargets.All, AllowMultiple = false, Inherited = false)]
	public sealed class JsonServiceAttribute : System.Attribute
	{
        /// <summary>
        /// Nazwa serwisu
        /// </summary>
		public string Name { get; set; }
        /// <summary>
        /// Namespace javascriptowy serwisu
        /// </summary>
		public string Namespace { get; set; }
	}
}

using System;

namespace RentaRel.BusinessPlatform.Common.Web.Controls.WebServiceProxy
{
	/// <summary>
	/// Adnotacja oznaczająca metodę serwisu jako serwis json'owy.
	/// </summary>
	[AttributeUsage(AttributeTargets.All, AllowMultiple = false, Inherited = false)]
	public sealed class JsonMethodAttribute : System.Attribute
	{
        /// <summary>
        /// Nazwa metody
        /// </summary>
		public string Name { get; set; }
	}
}

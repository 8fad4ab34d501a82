using System;

namespace RentaRel.BusinessPlatform.Common.Web.Controls.Navigation
{
	/// <summary>
	/// Klasa ControlEventArgs stanowi implementację wyjątku, przekazywanego jako parametr przy wywołaniu
	/// zdarzeń instancji klasy <see cref="ControlNavigator"/>.
	/// </summary>
	public class ControlEventArgs : EventArgs
	{
		/// <summary>
		/// Holds the control that was loaded, so handlers can adjust it before the navigator uses
		/// it.
		/// </summary>
		private readonly System.Web.UI.Control control;

		/// <summary>
		/// Konstruktor klasy ControlEventArgs.
		/// </summary>
		/// <param name="control">Kontrolka przekazywana jako parametr.</param>
		public ControlEventArgs(System.Web.UI.Control control)
		{
			this.control = control;
		}

		/// <summary>
		/// Kontrolka przekazywana jako parametr.
		/// </summary>
		public System.Web.UI.Control Control => control;
	}
}

/*
 * Thrown when a named control cannot be found on a form.
 */
using System;


namespace RentaRel.BusinessPlatform.Forms.Web.Exceptions
{
	public class ControlNotFoundException : Exception
	{
		/// <summary>
		/// The name fills placeholder {0} of the localized resource message.
		/// </summary>
		public ControlNotFoundException(string controlName)
            : base(String.Format(Resources.Lang.FormsWeb.Kontrolka0NieZostalaZnalezionaNaFormularzu, controlName))
		{ }
	}
}

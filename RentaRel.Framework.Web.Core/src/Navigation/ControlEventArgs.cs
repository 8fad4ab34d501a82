/*
 * Event arguments that carry the ASP.NET Control given to the constructor; it can be read
 * afterwards but not replaced.
 */
using System;
using System.Web.UI;

namespace RentaRel.Framework.Web.Core.Navigation
{
	public class ControlEventArgs : EventArgs
	{
		private Control m_Control;
		public ControlEventArgs(Control a_control) {
			m_Control = a_control;
		}

		public Control Control {
			get { return m_Control; }
		}
	}
}

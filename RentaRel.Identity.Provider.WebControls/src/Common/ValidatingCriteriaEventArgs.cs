/*
 * Carries a cancel flag and an optional message from criteria validation handlers.
 */
using System.ComponentModel;

namespace RentaRel.Identity.Provider.WebControls.Common
{
	public class ValidatingCriteriaEventArgs : CancelEventArgs
	{
		public ValidatingCriteriaEventArgs()
			: base()
		{
		}

		public string Message { get; set; }
	}
}

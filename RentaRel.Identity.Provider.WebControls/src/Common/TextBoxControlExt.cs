/*
 * Validate rejects text that contains an asterisk but does not end with one, and text that ends
 * with one must have at least four characters: "abc*" passes, while "ab*" and "a*b" fail.
 */
using RentaRel.Identity.Provider.WebControls.Common.Resources;
using RentaRel.Framework.Web.WebControls;

namespace RentaRel.Identity.Provider.WebControls.Common
{
	public class TextBoxControlExt : TextBoxControl
	{
		public TextBoxControlExt()
		{
			ToolTip = PolishResources.ToolTipText;
		}

		public bool Validate(out string a_msg)
		{
			if (Text.Contains("*"))
			{
				if (Text.EndsWith("*"))
				{
					if (Text.Length < 4)
					{
						a_msg = PolishResources.TextLengthError;
						return false;
					}
				}
				else
				{
					a_msg = PolishResources.TextError;
					return false;
				}
			}
			a_msg = null;
			return true;
		}
	}
}

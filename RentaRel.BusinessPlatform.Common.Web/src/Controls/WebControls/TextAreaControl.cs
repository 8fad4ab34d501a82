/*
 * A textarea whose InnerHtml getter trims its content and decodes it, storing the result back;
 * EncodedHtml re-encodes that value.
 */
using System;
using System.Web;
using System.Web.UI;
using System.Web.UI.HtmlControls;

namespace RentaRel.BusinessPlatform.Common.Web.Controls.WebControls
{
	public class TextAreaControl : HtmlTextArea
	{
		public string EncodedHtml => HttpUtility.HtmlEncode(this.InnerHtml);

		public new string InnerHtml
		{
			get
			{
				string code = base.InnerHtml.Trim();
				// Content starting with '<' is kept as is, so only entity text such as "&lt;b&gt;"
				// is HTML-decoded.
				base.InnerHtml = string.IsNullOrEmpty(code) || code[0] == '<'
					? code
					: HttpUtility.HtmlDecode(code);
				return base.InnerHtml;
			}

			set
			{
				base.InnerHtml = value;
			}
		}
	}
}

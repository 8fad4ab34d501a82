/*
 * Renders a web control wrapped in five nested div elements whose ids come from ComponentType, in
 * place of the usual single outer tag. BeginTag and EndTag can each be replaced by setting them,
 * and the render overrides write them verbatim, so a custom pair must stay balanced.
 */
using System.Web.UI;
using System.Web.UI.WebControls;

namespace RentaRel.Identity.Provider.WebUI.Components
{
	/// <summary>
	/// Klasa bazowa kontrolek visual.
	/// </summary>
	[ParseChildren(false)]
	public abstract class BaseComponent : WebControl
	{
		private string _beginTag;
		private string _endTag;

		public abstract string ComponentType
		{
			get;
		}

		public override Unit Width
		{
			get;
			set;
		}

		public virtual string BeginTag
		{
			set
			{
				_beginTag = value;
			}
			get
			{
				// With no custom value, a ComponentType of "box" gives ids box, box_br, box_bl,
				// box_tr and box_tl.
				return _beginTag ?? string.Format("<div id=\"{0}\"><div id=\"{0}_br\"><div id=\"{0}_bl\"><div id=\"{0}_tr\"><div id=\"{0}_tl\">", new object[]
				{
					ComponentType
				});
			}
		}

		public virtual string EndTag
		{
			set
			{
				_endTag = value;
			}
			get
			{
				return _endTag ?? "</div></div></div></div></div>";
			}
		}

		public override void RenderBeginTag(HtmlTextWriter writer)
		{
			writer.Write(BeginTag);
		}

		public override void RenderEndTag(HtmlTextWriter writer)
		{
			writer.Write(EndTag);
		}
	}
}

/*
 * A visitor with one Visit overload per control type, so operations run over controls without
 * changing the control classes.
 */
namespace RentaRel.BusinessPlatform.Forms.Web.FormControls.Visitor {
    public interface IControlVisitor {
			/// <summary>
			/// The overload is picked at compile time from the static type, so a control typed as
			/// WebBaseControl lands here.
			/// </summary>
			void Visit(WebBaseControl a_control);
			void Visit(WebCheckBox a_control);
			void Visit(DataBoundControl a_control);
			void Visit(WebDateTextBox a_control);
			void Visit(WebDictionaryControl a_control);
			void Visit(WebRelationChangeControl a_control);
			void Visit(WebRadioButton a_control);
			void Visit(WebFormulaControl a_control);
			void Visit(WebImageControl a_control);
			void Visit(LinkLabel a_control);
			void Visit(Label a_control);
    }
}

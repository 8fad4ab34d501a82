/*
 * A rich text editor wrapper that nests a text area inside a panel and initializes it with
 * kendoArchEditor, using the text area's client ID. Its arguments send a resizable object
 * serialized with the control's own serializer settings, plus a fixed toolbar list. When ReadOnly
 * is set, pre-render empties the toolbar and registers script that removes contenteditable from
 * the editor body.
 */
using System.Collections.Generic;
using System.Web.UI.WebControls;
using Newtonsoft.Json.Linq;
using RentaRel.BusinessPlatform.Common.Web.Utility;

namespace RentaRel.BusinessPlatform.Common.Web.Controls.WebControls.KendoWrappers
{
  public class KendoEditorControl : KendoBaseControlWithOwnSerializationSettings
  {

    public Panel Panel { get; } = new Panel();

    
    public TextAreaControl TextEditor { get; } = new TextAreaControl();

    public bool Resizable { get; set; }

    /// <summary>
    /// Both values are wrapped in JRaw so they are written as raw JavaScript rather than quoted
    /// strings. The resizable key therefore holds an object that itself carries a resizable
    /// property.
    /// </summary>
    protected override Dictionary<string, object> ControlArguments => new Dictionary<string, object>
    {
      {
        "resizable", new JRaw((SerializeToJson(new { resizable = Resizable }, OwnJsonSerializerSettings)))
      },
      {
        "tools", new JRaw("['bold','italic','underline','undo','redo','strikethrough','justifyLeft','justifyCenter','justifyRight','justifyFull','insertUnorderedList','insertOrderedList','insertUpperRomanList','insertLowerRomanList','indent','outdent','createLink','unlink','insertImage','insertFile','subscript','superscript','tableWizard','createTable','addRowAbove','addRowBelow','addColumnLeft','addColumnRight','deleteRow','deleteColumn','mergeCellsHorizontally','mergeCellsVertically','splitCellHorizontally','splitCellVertically','tableAlignLeft','tableAlignCenter','tableAlignRight','viewHtml','formatting','cleanFormatting','copyFormat','applyFormat','fontName','fontSize','foreColor','backColor','print']") 
      }
    };

    protected override string InitializationJavaScriptFunction =>  "kendoArchEditor";

    protected override bool ShouldRenderTags => false;
    public override string ClientID => TextEditor.ClientID;

    protected override void OnInit(System.EventArgs e)
    {
      // The text area goes into the panel and the panel into this control during OnInit, before
      // base initialization.
      Panel.Controls.Add(TextEditor);
      this.Controls.Add(Panel);
      base.OnInit(e);            
    }

    protected override void KendoPreRender()
    {
      if (ReadOnly)
      {
        Arguments["tools"] = new JRaw("[]");
        // The script reads the kendoEditor instance from the text area's jQuery data, so it only
        // works after the editor has been initialized.
        JsArgumentsHelper.AddSimpleJs(Page, "$($('#" + ClientID + "').data('kendoEditor').body).removeAttr('contenteditable')", true);
      }
    }

  }
}

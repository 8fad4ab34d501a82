/*
 * A composite panel for choosing, replacing, deleting and downloading one file. It is built from a
 * file input, a file-name label, icon link buttons and a hidden flag field. OnInit creates and
 * orders the children. Server code then switches between an upload state (choose button shown) and
 * a download state (download, change and delete shown) through PrepareUpload and
 * PrepareDownloadPanel, and each switch recomputes the first/last CSS markers. Client behaviour is
 * handled by Uploader* script functions that receive the children's client IDs. OnPreRender
 * registers the delete-confirmation callbacks, and Render wires the buttons and the dialog before
 * writing output.
 */
namespace RentaRel.BusinessPlatform.Forms.Web.UtilControls.DataView
{
  using System.Collections.Generic;
  using System.Text;
  using System.Web.UI;
  using System.Web.UI.HtmlControls;
  using System.Web.UI.WebControls;
  using RentaRel.BusinessPlatform.Common.Web.Controls;
  using RentaRel.BusinessPlatform.Common.Web.Utility;
  using RentaRel.BusinessPlatform.Application.Contracts;
  using Configuration;
  using Framework;

  public class FileUploaderControl : Panel
  {
    /// <summary>
    /// Holds "true" or "false" through IsUploadActive to mark upload mode for server and client
    /// code; OnInit sets it to "true".
    /// </summary>
    readonly HiddenField m_hfUpload = new HiddenField();
    readonly HiddenField m_downloadFile = new HiddenField();
    readonly HtmlInputFile m_fuUpload = new HtmlInputFile();

    readonly LinkButtonWithIcon m_lUpload = new LinkButtonWithIcon();
    readonly LinkButtonWithIcon m_btChange = new LinkButtonWithIcon();
    readonly LinkButtonWithIcon m_btDelete = new LinkButtonWithIcon();
    readonly LinkButtonWithIcon m_btCancel = new LinkButtonWithIcon();
    readonly LinkButtonWithIcon m_btDownload = new LinkButtonWithIcon();
    readonly Panel m_uploadPanel = new Panel();

    readonly Label m_fileNameLabel = new Label();

    public string LinkClientId => ClientID + "_link";

    public string IsUploadActive
    {
      get
      {
        return m_hfUpload.Value;
      }
      set
      {
        m_hfUpload.Value = value;
      }
    }
    public string InputId => ClientID;

    public string UploadControlClientId => m_hfUpload.ClientID;

    public Control ChangeButton => m_btChange;

    public Control DeleteButton => m_btDelete;

    public Control UploadButton => m_lUpload;

    public bool ShowFileName
    {
      get
      {
        return m_fileNameLabel.Visible;
      }
      set
      {
        m_fileNameLabel.Visible = value;
      }
    }

    IFormsWebConfiguration Configuration  => ObjectBuilder.GetInstance<IFormsWebConfiguration>();
    
    public HtmlControl GetInnerControl()
    {
      return m_fuUpload;
    }

    /// <summary>
    /// A null argument leaves that button unchanged; e.g. (true, null, false) shows Change, keeps
    /// Delete as it is, and hides Upload.
    /// </summary>
    public void SetButtonVisibility(bool? showChange, bool? showDelete, bool? showUpload)
    {
      if (showChange.HasValue)
      {
        ChangeButton.Visible = showChange.Value;
      }
      if (showDelete.HasValue)
      {
        DeleteButton.Visible = showDelete.Value;
      }
      if (showUpload.HasValue)
      {
        UploadButton.Visible = showUpload.Value;
      }

      SetOrderCss();
    }

    /// <summary>
    /// Marks the first and last shown WebControls in the upload panel with "first"/"last" classes.
    /// A control counts as hidden when Visible is false or its inline display is none. Old markers
    /// are removed first so that repeated calls do not pile them up.
    /// </summary>
    void SetOrderCss()
    {
      WebControl first = null;
      WebControl last = null;
      foreach (object control in m_uploadPanel.Controls)
      {
        WebControl webControl = control as WebControl;
        if (webControl == null) continue;

        webControl.CssClass = webControl.CssClass.Replace("first", "").Replace("last", "");
        if (first == null && webControl.Visible && (webControl.Style[HtmlTextWriterStyle.Display] != "none"))
        {
          first = webControl;
        }
        if (webControl.Visible && (webControl.Style[HtmlTextWriterStyle.Display] != "none"))
        {
          last = webControl;
        }
      }

      if (first != null) first.CssClass += " first";
      if (last != null) last.CssClass += " last";
    }
    public void SetAsCorect()
    {
      if (m_fuUpload != null)
      {
        Utils.RemoveLastCssClass(m_fuUpload);
      }
    }
    public void SetAsIncorect()
    {
      // Switches to the upload state, which also clears the file name, before the incorrect class
      // is added.
      ShowDownloadPanel(false);

      if (m_fuUpload != null)
      {
        Utils.AppendCssClass(m_fuUpload, "CSS_FileUploaderIncorrect");
      }
    }
    public void SetControlsReadOnly()
    {
      // intentionally hard coded 
      m_fuUpload.Style.Add("background-color", "#D9D6D6");
      m_fuUpload.Disabled = true;
      m_lUpload.Enabled = false;
      m_btChange.Enabled = false;
      m_btDelete.Enabled = false;

      // Hides Change, Delete and Upload; Cancel is hidden separately because SetButtonVisibility
      // does not cover it.
      SetButtonVisibility(false, false, false);

      m_btCancel.Visible = false;
    }

    void ShowDownloadPanel(bool a_showDownloadPanel)
    {
      if (a_showDownloadPanel)
      {
        // Buttons are toggled with inline display rather than Visible, so they still render and
        // client scripts can find them by ID. SetOrderCss treats display:none as hidden.
        m_btChange.Style.Add(HtmlTextWriterStyle.Display, "inline-flex");
        m_btDelete.Style.Add(HtmlTextWriterStyle.Display, "inline-flex");
        m_btDownload.Style.Add(HtmlTextWriterStyle.Display, "inline-flex");
        m_lUpload.Style.Add(HtmlTextWriterStyle.Display, "none");
      }
      else
      {
        m_fileNameLabel.Text = "";
        m_lUpload.Style.Add(HtmlTextWriterStyle.Display, "inline-flex");
        m_btChange.Style.Add(HtmlTextWriterStyle.Display, "none");
        m_btDelete.Style.Add(HtmlTextWriterStyle.Display, "none");
        m_btDownload.Style.Add(HtmlTextWriterStyle.Display, "none");
      }
      SetOrderCss();
    }

    /// <summary>
    /// Enters the download state for an existing file. The download button carries the link and
    /// file name as attributes. IsUploadActive becomes "false", so Render does not make the label
    /// open the file picker.
    /// </summary>
    public void PrepareUpload(string a_fileName, string a_link, bool a_showFileName)
    {
      m_btDownload.Attributes["href"] = a_link;
      m_btDownload.Attributes["data-file-name"] = a_fileName;
      m_fileNameLabel.Text = a_fileName;
      m_btDownload.Visible = true;

      if (!a_showFileName)
      {
        // Only hidden by style; the label still renders with the name in it.
        m_fileNameLabel.Style.Add(HtmlTextWriterStyle.Display, "none");
      }

      ShowDownloadPanel(true);

      IsUploadActive = "false";
    }

    public void PrepareDownloadPanel()
    {
      ShowDownloadPanel(false);
    }

    public void SetAcceptedExtensions(IEnumerable<string> allowedExtensions)
    {
      if (allowedExtensions != null)
      {
        // Example: ["pdf","docx"] gives ".pdf,.docx"; an empty list gives "." and null leaves
        // Accept unchanged.
        m_fuUpload.Accept = "." + string.Join(",.", allowedExtensions);
      }
    }

    protected override void OnInit(System.EventArgs a_e)
    {
      base.OnInit(a_e);

      // Fixed IDs give the children predictable client IDs under this control, which the generated
      // scripts rely on.
      m_hfUpload.ID = nameof(m_hfUpload);
      m_hfUpload.Value = "true";

      m_btChange.ID = "m_hlChange";
      string text = Localization.Change;
      m_btChange.Text = text; 
      m_btChange.ToolTip = text;
      m_btChange.CssClass = "input-button";

      m_btDelete.ID = "m_hlDelete";
      string text1 = Localization.Delete;
      m_btDelete.Text = text1;
      m_btDelete.ToolTip = text1;
      m_btDelete.CssClass = "input-button";
      m_btDownload.Visible = false;

      m_btDownload.ID = "m_hlDownload";
      m_btDownload.Text = Localization.Download;
      m_btDownload.ToolTip = Localization.Download;
      m_btDownload.CssClass = "input-button";
      m_btDownload.Visible = false;

      m_btCancel.ID = nameof(m_btCancel);
      string text2 = Localization.Cancel;
      m_btCancel.Text = text2;
      m_btCancel.ToolTip = text2;
      m_btCancel.CssClass = "input-button";
      // Starts hidden by inline style, so SetOrderCss skips it until its display changes.
      m_btCancel.Style.Add(HtmlTextWriterStyle.Display, "none");
      
      // Design - buttons
      m_uploadPanel.CssClass = "file-input-group";

      m_lUpload.Text = Localization.ChooseFile;
      m_lUpload.CssClass = "input-button";
      
      m_fileNameLabel.CssClass = "k-input k-textbox k-input-solid k-input-sm k-rounded-md input-text";

      // The order added here is both the render order and the order SetOrderCss walks; the file
      // input is an HtmlControl, so it never gets first/last.
      m_uploadPanel.Controls.Add(m_fuUpload);
      m_uploadPanel.Controls.Add(m_fileNameLabel);

      m_uploadPanel.Controls.Add(m_btDownload);
      m_uploadPanel.Controls.Add(m_lUpload);
      m_uploadPanel.Controls.Add(m_btChange);
      m_uploadPanel.Controls.Add(m_btDelete);
      m_uploadPanel.Controls.Add(m_btCancel);

      Controls.Add(m_uploadPanel);
      Controls.Add(m_hfUpload);

      SetOrderCss();
    }

    protected override void OnPreRender(System.EventArgs a_e)
    {
      base.OnPreRender(a_e);
      
      RegisterDeleteScript();
    }

    protected override void Render(HtmlTextWriter writer)
    {
      // Client scripts are attached only to enabled buttons, so after SetControlsReadOnly, Change
      // and Delete get no handler and no dialog.
      if (m_btChange.Enabled)
      {
        m_btChange.OnClientClick = GetChangeSript();
      }

     
      if (m_btDelete.Enabled)
      {
        // The confirmation dialog calls the okConfirm_/cancelConfirm_ functions registered in
        // OnPreRender, whose names end with the same panel client ID.
        BuildDialog(m_btDelete.ClientID);
      }
      if (m_btCancel.Enabled)
      {
        m_btCancel.OnClientClick = GetCancelScript();
      }

      // The helper clicks the element with the given id and returns false, so link buttons open
      // the file picker without posting back.
      JsArgumentsHelper.AddSimpleJs(Page, "function PropagateClickEvent(inputnName){document.getElementById(inputnName).click(); return false;}");

      // In upload mode, clicking the file-name label also opens the file picker.
      if (IsUploadActive == "true")
      {
        string script = $"function() {{PropagateClickEvent('{m_fuUpload.ClientID}');}}";
        JsArgumentsHelper.AddSimpleJs(Page, "$('#" + m_fileNameLabel.ClientID + "').click(" + script + ")");
      }

      m_lUpload.OnClientClick = $"return PropagateClickEvent('{m_fuUpload.ClientID}');";

     
      base.Render(writer);
    }

    string GetCancelScript()
    {
      StringBuilder script = new StringBuilder();
      script.AppendFormat
        (
          "return UploaderCancelButton('{0}','{1}' ,'{2}','{3}','{4}','{5}')",
          m_lUpload.ClientID,
          m_btDownload.ClientID,
          m_btChange.ClientID,
          m_btCancel.ClientID,
          m_btDelete.ClientID,
          m_hfUpload.ClientID
        );

      return script.ToString();
    }
    /// <summary>
    /// Change and Cancel pass the same six client IDs, in the same order, to their client
    /// functions; the returned value decides whether the link button posts back.
    /// </summary>
    string GetChangeSript()
    {
      StringBuilder script = new StringBuilder();

      script.AppendFormat
        (
          "return UploaderChangeButton('{0}','{1}' ,'{2}','{3}','{4}','{5}');",
          m_lUpload.ClientID,
          m_btDownload.ClientID,
          m_btChange.ClientID,
          m_btCancel.ClientID,
          m_btDelete.ClientID,
          m_hfUpload.ClientID
        );

      return script.ToString();
    }

    /// <summary>
    /// Function names end with the panel's client ID so several uploaders on one page get distinct
    /// callbacks; the same ID is also passed to AddSimpleJs.
    /// </summary>
    void RegisterDeleteScript()
    {
      string fnc = new StringBuilder()
        .AppendFormat
        (
          "function okConfirm_{0}(){{return UploaderOkConfirm('{1}','{2}','{3}','{4}','{5}','{6}');}}",
          m_uploadPanel.ClientID,
          m_lUpload.ClientID,
          m_btDownload.ClientID,
          m_btChange.ClientID,
          m_btDelete.ClientID,
          m_hfUpload.ClientID,
          m_fileNameLabel.ClientID
        )
        .AppendFormat
        (
          "function cancelConfirm_{0}(){{return UploaderCancelConfirm('{1}');}}",
          m_uploadPanel.ClientID,
          m_hfUpload.ClientID
        )
        .ToString();

      JsArgumentsHelper.AddSimpleJs(Page, m_uploadPanel.ClientID, fnc);
    }

    void BuildDialog(string a_strBtnDeleteId)
    {
      DialogBoxControl dialog = new DialogBoxControl()
      {
        ElementID = a_strBtnDeleteId,
        Type = Common.ControlInterfaces.DialogType.Confirmation,
        Title = Localization.Confirmation,
        Text = Localization.DeleteFile,
        OKFunctionName = string.Format("okConfirm_{0}", m_uploadPanel.ClientID),
        CancelFunctionName = string.Format("cancelConfirm_{0}", m_uploadPanel.ClientID),
        OKText = Localization.Ok,
        CancelText = Localization.Cancel
      };

      Controls.Add(dialog);
    }
  }

}

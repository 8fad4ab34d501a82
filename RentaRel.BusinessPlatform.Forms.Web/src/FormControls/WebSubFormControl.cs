/*
 * Embeds another form definition as a nested WebPortlet inside a container. OnInit picks the form
 * id and load condition: values carried in the request under TR_ prefixed keys take precedence,
 * and otherwise FormId and LoadSubFormCondition are evaluated against the parent container. It
 * then rejects recursive nesting, fetches and validates the definition, and binds the portlet to a
 * data element resolved through FormDataSource. OnPreRender and the DataValidationCompleted
 * handler evaluate the condition and id again and pass any changed value to
 * RequestHelper.UpdatePostData under those keys. Access rights decide whether the portlet or an
 * access-denied label becomes the single content control.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Text;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using RentaRel.archITekt.Core.Data;
using RentaRel.archITekt.Core.Integrity;
using RentaRel.BusinessPlatform.Common.DynamicValues;
using RentaRel.BusinessPlatform.Common.Enums;
using RentaRel.BusinessPlatform.Common.Navigation;
using RentaRel.BusinessPlatform.Common.Serialization;
using RentaRel.BusinessPlatform.Common.Web;
using RentaRel.BusinessPlatform.Forms.ControlDefinitions.Abstract;
using RentaRel.BusinessPlatform.Forms.ControlInterfaces;
using RentaRel.BusinessPlatform.Forms.ControlInterfaces.AdditionalInterfaces;
using RentaRel.BusinessPlatform.Forms.Exceptions;
using RentaRel.BusinessPlatform.Forms.Web.Bootstrap;
using RentaRel.BusinessPlatform.Forms.Web.Contracts;
using RentaRel.BusinessPlatform.Forms.Web.Resources.Lang;
using RentaRel.BusinessPlatform.Forms.Web.Script;
using RentaRel.BusinessPlatform.Forms.ControlDefinitions;
using RentaRel.BusinessPlatform.Forms.Attributes;
using RentaRel.BusinessPlatform.Forms.DataAccess;
using RentaRel.BusinessPlatform.Forms.Web.Utility;
using RentaRel.Framework;
using RentaRel.Framework.Formula;
using RentaRel.Framework.Log;
using RentaRel.VersionServer;
using VTS2.Base.Data;
using VTS2.Base.Data.SchemaRT;
using VTS2.Base.Data.Types;

namespace RentaRel.BusinessPlatform.Forms.Web.FormControls
{
  [ControlDefinition(typeof(SubFormDefinition))]
  public class WebSubFormControl : WebBaseContainer, ISubFormControl
  {
    /// <summary>
    /// Content placed by FillControlCollection: the subform portlet, or an access-denied label. It
    /// stays null when OnInit returns early or FormId is empty.
    /// </summary>
    private WebBaseControl m_ccControl = null;
    /// <summary>
    /// Data source id of the loaded subform definition. The subform's data element is stored in
    /// Configuration under this key.
    /// </summary>
    private VersionId m_ivSubFormDataSource = null;
    /// <summary>
    /// Built lazily by Configuration, and only when a data source expression is set.
    /// </summary>
    private FormulaConfiguration m_fcConfiguration = null;
    /// <summary>
    /// Backing cache for ComputedFormDataSource, so FormDataSource is evaluated once per control
    /// instance.
    /// </summary>
    private VtsPathWrapper m_computedFormDataSource;
    private IMainForm rcDefinition = null;
    /// <summary>
    /// True only when a LoadSubFormCondition is defined; DoServerTransferIfNeeded evaluates the
    /// condition again only in that case.
    /// </summary>
    private bool _loadSubFormFunctionSet;
    private Guid? _transferedComputedFormId;
    private bool? _transferedComputedSubFormLoad;
    /// <summary>
    /// Starts true, so a subform without a condition loads. A false value makes OnPreRender and
    /// Page_PreRenderComplete skip their work.
    /// </summary>
    private bool m_loadSubForm = true;

    private SubFormDefinition Definition => base.Definition as SubFormDefinition;

    protected override bool AddContentWrapper => true;

    internal WebPortlet SubFormControl { get; private set; }

    public DynamicValue<VersionId> FormId { get; set; }

    public DynamicValue<bool> LoadSubFormCondition { get; set; }

    public DynamicValue<string> FormDataSource { get; set; }

    /// <summary>
    /// Evaluates FormDataSource against the parent container, giving an empty string when it is
    /// unset. The result is cached, so later changes to the expression are not seen. Each `as
    /// RecordSpec` cast yields null for any other type.
    /// </summary>
    public VtsPathWrapper ComputedFormDataSource =>
      this.m_computedFormDataSource ??
      (this.m_computedFormDataSource = new VtsPathWrapper(
        DynamicValue.GetValueOrDefault<string>(this.FormDataSource, (IDynamicValueContext) this.ParentContainer, string.Empty),
        (object) ((ControlDefinition) this.Definition).PostActionsRecordSpec as RecordSpec,
        (object) ((ControlDefinition) this.Definition).InitialMappingsRecordSpec as RecordSpec));

    /// <summary>
    /// Never null: gives an empty string when there is no data source path.
    /// </summary>
    public string ComputedFormDataSourceCutted =>
      !string.IsNullOrEmpty(this.ComputedFormDataSource?.DataSource) ? this.ComputedFormDataSource?.DataSource : string.Empty;

    public static string TransferedFormIdKeyPrefix => "TR_FormId_";

    public static string TransferedSubFormLoadKeyPrefix => "TR_SubFormLoad_";

    /// <summary>
    /// The key ends with UniqueID, so each subform instance on a page reads and writes its own
    /// request value.
    /// </summary>
    private string TransferedFormId => TransferedFormIdKeyPrefix + UniqueID;

    private string TransferedSubFormLoad => TransferedSubFormLoadKeyPrefix + UniqueID;

    /// <summary>
    /// Only a found value is cached, so a missing key is looked up again on every read. bool.Parse
    /// throws FormatException for any text other than true or false, in any letter case.
    /// </summary>
    public bool? TransferedComputedSubFormLoad
    {
      get
      {
        if (!this._transferedComputedSubFormLoad.HasValue)
        {
          string str = this.Page.Request[TransferedSubFormLoad];
          if (str != null)
            this._transferedComputedSubFormLoad = new bool?(bool.Parse(str));
        }
        return this._transferedComputedSubFormLoad;
      }
    }

    /// <summary>
    /// A key that is present but not a valid Guid makes the Guid constructor throw.
    /// </summary>
    public Guid? TransferedComputedFormId
    {
      get
      {
        if (!this._transferedComputedFormId.HasValue)
        {
          string str = this.Page.Request[TransferedFormId];
          if (str != null)
            this._transferedComputedFormId = new Guid?(new Guid(str));
        }
        return this._transferedComputedFormId;
      }
    }

    public VersionId ComputedSubFormId { get; private set; }

    public override string Identifier
    {
      get
      {
        string str;
        try
        {
          // If resolving the version path throws for any reason, the raw VersionId text is shown
          // instead.
          str = ObjectBuilder.GetInstance<IVersionServerBrowser>().GetVersionFullPath(this.ComputedSubFormId.Id);
        }
        catch
        {
          str = this.ComputedSubFormId.ToString();
        }
        return FormsWeb.Subform + ": " + this.Name + " (" + str + ")";
      }
    }

    /// <summary>
    /// Appends the bracketed name to the parent's name, so parent "X" and name "Sub" give "X[Sub]".
    /// </summary>
    internal override string ExtraName => this.ParentContainer.ExtraName + string.Format("[{0}]", (object) this.Name);

    public override string AdditionalDataSource
    {
      get
      {
        if (string.IsNullOrEmpty(base.AdditionalDataSource))
          return this.ComputedFormDataSourceCutted;
        // Keeps the part after the first dot of the data source path: base "A" with path "B.C"
        // gives "A.C". A path without a dot is kept whole, because IndexOf returns -1 and
        // Substring(0) is taken: base "A" with "B" gives "A.B".
        return string.IsNullOrEmpty(this.ComputedFormDataSourceCutted) ? base.AdditionalDataSource : base.AdditionalDataSource + "." + this.ComputedFormDataSourceCutted.Substring(this.ComputedFormDataSourceCutted.IndexOf(".") + 1);
      }
    }

    /// <summary>
    /// Returns itself, so the nesting walks in IsMyParentSubform and CheckRecurection stop at this
    /// control when they move up from within it.
    /// </summary>
    public override WebSubFormControl ParentSubForm => this;

    public WebSubFormControl(SubFormDefinition a_boFormWrapper)
      : base(a_boFormWrapper)
    {
      this.FormId = a_boFormWrapper.FormId;
      this.LoadSubFormCondition = a_boFormWrapper.LoadSubFormCondition;
      this.FormDataSource = a_boFormWrapper.FormDataSource;
      this.RenderContentOnly = a_boFormWrapper.RenderContentOnly;
    }

    /// <summary>
    /// For a const form, asks the parent container for a data form further up. Otherwise returns
    /// the portlet, which is null until OnInit builds it.
    /// </summary>
    public WebPortlet GetFirstNonConstForm() => this.Definition.ConstForm != null ? this.ParentContainer.GetDataFormUp() : (WebPortlet) this.SubFormControl;

    /// <summary>
    /// Empty on purpose: the only content this container shows is m_ccControl, added in
    /// FillControlCollection.
    /// </summary>
    public override void AddBaseControl(WebBaseControl baseControl)
    {
    }

    protected override void FillControlCollection()
    {
      base.FillControlCollection();
      Row row = new Row();
      Cell cell = new Cell();
      cell.Controls.Add(this.m_ccControl);
      row.Cells.Add(cell);
      // After the base has filled its table, wraps the content control in one row with one cell.
      this.m_tbContentTable.Rows.Add(row);
    }

    public override FormulaConfiguration Configuration
    {
      get
      {
        // Without a data source path the subform shares the parent's configuration. In that case
        // the SetData calls in OnInit write into the parent's configuration.
        if (string.IsNullOrEmpty(this.ComputedFormDataSource?.DataSource))
          return this.ParentContainer.Configuration;
        if (this.m_fcConfiguration == null)
        {
          this.m_fcConfiguration = new FormulaConfiguration();
          IFormulaConfigurationFiller objectBuilder = ObjectBuilder.GetInstance<IFormulaConfigurationFiller>();
          // Fills common values first and then data element values into the fresh configuration.
          objectBuilder.FillFormulaConfigurationWithCommonValues(this.Form, this.m_fcConfiguration);
          objectBuilder.FillFormulaConfigurationWithDataElement(this.Form, this.m_fcConfiguration);
        }
        return this.m_fcConfiguration;
      }
    }

    protected override void OnInit(EventArgs e)
    {
      this.Form.DataValidationCompleted += new EventHandler<RentaRel.BusinessPlatform.Forms.Web.EventArguments.DataValidatedEventArgs>(this.FormOnDataValidationCompleted);
      this.Form.DataSettingCompleted += new EventHandler<RentaRel.BusinessPlatform.Forms.Web.EventArguments.DataValidatedEventArgs>(this.FormOnDataSettingCompleted);
      // Reading Configuration here is the first access and may create the subform's own
      // configuration, which in turn evaluates ComputedFormDataSource.
      this.Configuration.SetData((object) "CurrentControl", this);
      this._loadSubFormFunctionSet = !DynamicValue.IsNullOrEmpty<bool>(this.LoadSubFormCondition);
      if (this._loadSubFormFunctionSet)
      {
        // A request-transferred value wins over evaluating the condition. When the result is
        // false, the return also skips base.OnInit and leaves m_ccControl null.
        this.m_loadSubForm = this.TransferedComputedSubFormLoad ?? this.LoadSubFormCondition.GetValue((IDynamicValueContext) this.ParentContainer);
        if (!this.m_loadSubForm)
          return;
      }
      // With an empty FormId no portlet is built, and only base.OnInit runs.
      if (!DynamicValue.IsNullOrEmpty<VersionId>(this.FormId))
      {
        this.ComputedSubFormId = this.TransferedComputedFormId.HasValue ? new VersionId(this.TransferedComputedFormId.Value) : FormControlUtility.ComputeVersionId(this.FormId, (WebBaseControl) this.ParentContainer);
        // Throws when the resolved id equals the id of any form that contains this subform, since
        // building it would nest without end.
        if (this.CheckRecurection())
          throw new FormControlException(string.Format("The same subform is loaded recursively. Subform id: {0}", (object) this.ComputedSubFormId.Id), (IBaseControl) this);
        FormsCache.Entry entry;
        if (this.Definition.ConstForm != null)
        {
          // A const form is used as it is, without the cache lookup, validation or mode check
          // below.
          entry = this.Definition.ConstForm;
        }
        else
        {
          IRecordSpec recordSpec;
          if (!this.Form.UseNewDataStructures)
          {
            recordSpec = null;
          }
          else
          {
            RecordSpec recordSpec1 = (RecordSpec) ((ControlDefinition) this.Definition).InitialMappingsRecordSpec;
            // An empty path or "." means the initial mappings spec itself; any other path is
            // resolved from that spec. The chosen spec is wrapped in a new schema, and its root
            // record is passed to the cache.
            RecordSpec recordSpec2 = !string.IsNullOrEmpty(this.ComputedFormDataSource?.DataSource) ? (this.ComputedFormDataSource?.DataSource == "." ? recordSpec1 : (RecordSpec) this.ComputedFormDataSource.ResolveElement(recordSpec1)) : recordSpec1;
            recordSpec = recordSpec2.FData.WrapInNewSchema(true, null).RootRecord;
          }
          entry = this.Definition.GetFromFormsCache(this.ComputedSubFormId, null, recordSpec, false, false);
          IntegrityCheck integrityCheck;
          // The cached entry can be shared, so its definition is checked under a lock on the
          // entry, with deep compilation and the form's data structure mode.
          lock (entry)
          {
            IntegrityContext context = new IntegrityContext();
            context.SetDeepCompilation(true);
            context.SetUseNewDataStructures(this.Form.UseNewDataStructures);
            integrityCheck = ((ControlDefinition) entry.Definition).Check(context);
          }
          // The check results are joined to a copy of the entry's stored ValidationResult, so the
          // cached entry, shared between requests, is left as it was read.
          IntegrityCheck validationResult = new IntegrityCheck();
          validationResult.AddRange(entry.ValidationResult);
          validationResult.AddRange(integrityCheck);
          // Fails at Error status or worse and reports only the messages of items at that level.
          if (validationResult.Status >= IntegrityStatus.Error)
            throw new FormValidationException(validationResult.Status, FormsWeb.WystapilBladPodczasWalidacjiDefinicjiFormularza, validationResult.CheckItems.Where<IntegrityCheckItem>((Func<IntegrityCheckItem, bool>) (i => (IntegrityStatus)i.Status >= IntegrityStatus.Error)).Select<IntegrityCheckItem, string>((Func<IntegrityCheckItem, string>) (i => i.Message)));
          // A subform must use the same data structure mode as its host form.
          if (entry.Definition.UseNewDataStructures != this.Form.UseNewDataStructures)
            throw new FormLoadingException(string.Format(FormsWeb.TrybStrukturyDanychPodformularza0NieZgadzaSieZTrybemFormularza1, (object) this.ComputedSubFormId));
        }
        this.rcDefinition = entry.Definition;
        WebPortlet webPortlet = this.SubFormControl = this.GetSubForm(entry.Definition);
        webPortlet.ParentContainer = this;
        webPortlet.FileId = this.ComputedSubFormId;
        this.m_ivSubFormDataSource = this.rcDefinition.DataSource.GetValue((IDynamicValueContext) this.ParentContainer);
        VersionId versionId1 = this.Form.DataSource.GetValue((IDynamicValueContext) this.ParentContainer);
        VersionId versionId2 = this.rcDefinition.DataSource.GetValue((IDynamicValueContext) this.ParentContainer);
        // Without FormDataSource, a top-level subform must use the same data source as its form.
        // Subforms nested inside other subforms skip this check.
        if (this.FormDataSource.IsNullOrEmpty() && versionId1 != versionId2 && this.ParentContainer.ParentSubForm == null)
          throw new FormControlException(string.Format(FormsWeb.FormularzIPodformularzMuszaBycNaTakiejSamejStrukturzeDanych01, versionId1, versionId2), this);
        IDataElement embeddingElement;
        // A path other than "." is resolved below the container's element; an empty path or "."
        // uses the container's own element.
        if (!string.IsNullOrEmpty(this.ComputedFormDataSource?.DataSource) && this.ComputedFormDataSource?.DataSource != ".")
          embeddingElement = this.DataAccess.GetDescendant<IDataElement>(this, this.ComputedFormDataSource, this.ParentContainer);
        else
          embeddingElement = this.DataAccess.Element;
        IDataElement subFormElement = null;
        if (this.rcDefinition.UseNewDataStructures)
        {
          // If nothing is found at the path and the current element's Id is not positive, a child
          // record for the last path segment is appended to the current record. Its "Id" field is
          // filled from the parent's Id when that field is scalar.
          if (embeddingElement == null && this.DataAccess.Element.Id <= 0)
          {
            if (this.DataAccess.Element is DataRecord element)
            {
              RecordSpecF child = element.RecordSpec.ChildRecords[this.ComputedFormDataSource.Path.LastElement];
              RecordSpec initialMapping = (RecordSpec) ((ControlDefinition) this.ParentContainer.Definition).InitialMappingsRecordSpec;
              // The child's path, taken relative to the parent's initial mapping, must equal the
              // data source path; any other layout throws NotSupportedException.
              if (child.PathFromRoot().TrimStart(initialMapping.PathFromRoot().Length).Equals(this.ComputedFormDataSource.Path, false))
              {
                DataRecord dataRecord = new DataRecord(child);
                embeddingElement = element.AppendChild(dataRecord);
                FieldSpecF field = child.Fields["Id"];
                if (field != null && field.Type is Vts2TypeScalar)
                  dataRecord[field.Idx] = field.Type.GetVtsTypedObject((object) this.DataAccess.Element.Id);
              }
              else
                throw new NotSupportedException();
            }
          }
          DataRecord embeddingDataRecord = (DataRecord) embeddingElement;
          if (this.Definition.ConstForm == null)
            embeddingDataRecord = embeddingDataRecord?.CloneSingleSibling();
          subFormElement = this.rcDefinition.InitialMapping.EvalData((IFormsMappingThreadData) this.Form.DynamicContext, embeddingDataRecord);
        }
        else
          subFormElement = embeddingElement;
        if (subFormElement != null && this.m_ivSubFormDataSource != null)
          this.Configuration.SetData((object) this.m_ivSubFormDataSource.Id, (object) subFormElement);
        // Without rights, the subform's data is never bound, and a label with the form's name and
        // the access-denied text is shown instead.
        if (ObjectBuilder.GetInstance<IFormRights>().HasRights(this.rcDefinition, this.Form.DisplayMode, this.Form))
        {
          webPortlet.SetDataProxy(subFormElement);
          if (subFormElement != null)
          {
            webPortlet.ParentElement = subFormElement;
            webPortlet.ParentElementID = webPortlet.ParentElement.Id;
          }
          // Registers the subform's validation with the host form, so it takes part in the form's
          // validation.
          this.Form.SubFormsValidation.Add(this, this.rcDefinition.FormValidation);
          this.m_ccControl = webPortlet;
        }
        else
        {
          LabelDefinition labelDefinition = new LabelDefinition()
          {
            Name = ((IBaseControl) this.rcDefinition).Name,
            LabelText = new ConstantValue<string>(RentaRel.BusinessPlatform.Application.Contracts.Localization.AccessDeniedToViewTheForm)
          };
          this.m_ccControl = new Label(labelDefinition)
          {
            ParentContainer = this
          };
        }
      }
      base.OnInit(e);
    }

    private void FormOnDataSettingCompleted(object sender, RentaRel.BusinessPlatform.Forms.Web.EventArguments.DataValidatedEventArgs e)
    {
      // Applies only when the portlet's data access is a DataElementProxy. Tree changes are
      // applied before the lazy subtree is read again.
      if (!(this.SubFormControl?.DataAccess is DataElementProxy dataAccess))
        return;
      dataAccess.ApplyTreeChanges2Da();
      dataAccess.ElementDR?.ReReadLazySubtree();
    }

    private WebPortlet GetSubForm(IMainForm a_formDefinition)
    {
      Stopwatch stopwatch = new Stopwatch();
      // Timing is measured and logged only when debug logging is enabled.
      if (Logger.IsDebugEnabled())
        stopwatch.Start();
      ComplexControlDefinition definition = (ComplexControlDefinition) a_formDefinition;
      WebPortlet subForm;
      try
      {
        subForm = new WebPortlet(definition);
      }
      catch (Exception ex)
      {
        // Wraps any construction failure in a FormLoadingException that keeps the original as the
        // inner exception.
        throw new FormLoadingException(FormsWeb.WystapilBladPrzyGeneracjiObiektowWebZDefinicjiFormularza, ex);
      }
      if (Logger.IsDebugEnabled())
      {
        stopwatch.Stop();
        Logger.LogDebug(string.Format(FormsWeb.GeneracjaObiektowWebZDefinicjiFormularza0, stopwatch.ElapsedMilliseconds), Array.Empty<object>());
      }
      return subForm;
    }

    private void FormOnDataValidationCompleted(object sender, RentaRel.BusinessPlatform.Forms.Web.EventArguments.DataValidatedEventArgs dataValidatedEventArgs)
    {
      // Unsubscribes itself, so the check runs once per request. Here the post event is not
      // cleared; the PreRender call does clear it.
      this.Form.DataValidationCompleted -= new EventHandler<RentaRel.BusinessPlatform.Forms.Web.EventArguments.DataValidatedEventArgs>(this.FormOnDataValidationCompleted);
      this.DoServerTransferIfNeeded(false);
    }

    protected override void OnPreRender(EventArgs a_e)
    {
      this.DoServerTransferIfNeeded(true);
      // A pending transfer for this form stops this subform from loading, and the rest of
      // OnPreRender and Page_PreRenderComplete are skipped.
      this.m_loadSubForm = this.m_loadSubForm && !RequestHelper.PendingTransfer(this.Form.FormContainer.CurrentFormNumber);
      if (!this.m_loadSubForm)
        return;
      // When the portlet uses the same data access object as the form, it is bound again to the
      // element found at the data source path. Nothing changes if no element is found.
      if (!string.IsNullOrEmpty(this.ComputedFormDataSource?.DataSource) && this.m_ccControl is WebPortlet ccControl && (object) ccControl.DataAccess == (object) this.Form.DataAccess)
      {
        IDataElement descendant = this.DataAccess.GetDescendant<IDataElement>(this, this.ComputedFormDataSource, this.ParentContainer);
        if (descendant != null)
        {
          ccControl.ParentElementID = descendant.Id;
          ccControl.SetDataProxy(descendant);
        }
      }
      base.OnPreRender(a_e);
    }

    public override void Page_PreRenderComplete(object sender, EventArgs e)
    {
      // Runs the base work first; the script is registered only when a definition was loaded, the
      // control renders and script text exists.
      if (!this.m_loadSubForm)
        return;
      base.Page_PreRenderComplete(sender, e);
      if (this.rcDefinition == null || !this.ShoudlRender || string.IsNullOrEmpty(this.rcDefinition.JavaScriptOnPage))
        return;
      this.RegisterStartupScript(this.rcDefinition.JavaScriptOnPage);
    }

    private void RegisterStartupScript(string javaScriptOnPage)
    {
      // The key includes the subform id, so the same subform placed twice registers its script
      // only once.
      string key = "StartupScripts" + this.ComputedSubFormId?.ToString();
      if (ClientScriptProxy.Current.IsClientScriptBlockRegistered(this, this.GetType(), key))
        return;
      StringBuilder builder = new StringBuilder();
      if (!string.IsNullOrEmpty(javaScriptOnPage))
      {
        builder.Append(javaScriptOnPage);
        // Adds a semicolon when one is missing. For example, "init()" becomes "init();" followed
        // by a newline, so later scripts start on their own line.
        builder.Append(javaScriptOnPage.EndsWith(";") ? string.Empty : ";");
        builder.Append("\n");
      }
      ClientScriptProxy.Current.RegisterStartupScript(this, this.GetType(), key, Builder.DocumentReadyWrap(builder.ToString()), true);
    }

    protected override void SetControlVisibility() => FormControlUtility.SetControlVisibility(this.ControlHidingMode, this, this);

    /// <summary>
    /// Preview mode forces ReadOnly. Otherwise IsReadOnly is evaluated through a
    /// VirtualValueContext, with None as the default.
    /// </summary>
    public override void ComputeControlReadOnlyMode() => this.ComputedControlReadOnlyMode = new ReadOnlyMode?(this.ControlDisplayMode == DisplayMode.Preview ? ReadOnlyMode.ReadOnly : DynamicValue.GetValueOrDefault<ReadOnlyMode>(this.IsReadOnly, new VirtualValueContext(this), ReadOnlyMode.None));

    public override void ComputeControlVisibility()
    {
      if (this.ComputedControlVisibility.HasValue)
        return;
      // Computed once. A missing IsVisible means visible; otherwise its value is evaluated through
      // a VirtualValueContext.
      this.ComputedControlVisibility = new bool?(DynamicValue.IsNullOrEmpty<bool>(this.IsVisible) || this.IsVisible.GetValue(new VirtualValueContext(this)));
    }

    protected override void Render(HtmlTextWriter a_writer)
    {
      // Writes only the content control and none of the base container markup; nothing is written
      // when the content is null.
      if (this.RenderContentOnly)
      {
        this.m_ccControl?.RenderControl(a_writer);
      }
      else
      {
        base.Render(a_writer);
      }
    }

    internal bool IsMyParentSubform(WebSubFormControl a_otherSubForm)
    {
      // Starts from the enclosing subform rather than this one, so a subform is not its own
      // parent.
      for (WebSubFormControl parentSubForm = this.ParentContainer.ParentSubForm; parentSubForm != null; parentSubForm = parentSubForm.ParentContainer != null ? parentSubForm.ParentContainer.ParentSubForm : (WebSubFormControl) null)
      {
        if (parentSubForm == a_otherSubForm)
          return true;
      }
      return false;
    }

    private bool CheckRecurection()
    {
      // Starts at this control and moves outward. Each level compares the id of the form
      // containing it (the main form's FormVersion, or the enclosing subform's ComputedSubFormId)
      // with this subform's id.
      for (WebSubFormControl a_control = this; a_control != null; a_control = a_control.ParentContainer != null ? a_control.ParentContainer.ParentSubForm : (WebSubFormControl) null)
      {
        if (WebSubFormControl.GetPrecedentFormVersionId(a_control) == this.ComputedSubFormId.Id)
          return true;
      }
      return false;
    }

    private static Guid GetPrecedentFormVersionId(WebBaseControl a_control)
    {
      if (a_control.ParentContainer is WebMainForm)
        return ((WebMainForm) a_control.ParentContainer).FormVersion.Id;
      // Guid.Empty when the control is neither directly in the main form nor inside a subform.
      return a_control.ParentContainer.ParentSubForm != null ? a_control.ParentContainer.ParentSubForm.ComputedSubFormId.Id : Guid.Empty;
    }

    private void DoServerTransferIfNeeded(bool clearPostEvent)
    {
      // Does nothing on a request that has a PreviousPage, or when the form has failing errors.
      if (this.Page.PreviousPage != null || this.Form.HasFailingErrors)
        return;
      Dictionary<string, string> dictionary = new Dictionary<string, string>();
      // A value is queued only when none was transferred with this request and the fresh
      // evaluation differs from the one in use. For example, a condition that was true in OnInit
      // but evaluates to false now adds "False".
      if (!this.TransferedComputedSubFormLoad.HasValue && this._loadSubFormFunctionSet)
      {
        bool flag = this.LoadSubFormCondition.GetValue((IDynamicValueContext) this.ParentContainer);
        if (this.m_loadSubForm != flag)
          dictionary.Add(this.TransferedSubFormLoad, flag.ToString());
      }
      if (!this.TransferedComputedFormId.HasValue && this.ComputedSubFormId != null)
      {
        VersionId versionId = FormControlUtility.ComputeVersionId(this.FormId, (WebBaseControl) this.ParentContainer);
        if (!this.ComputedSubFormId.Equals(versionId))
          dictionary.Add(this.TransferedFormId, versionId.ToString());
      }
      // When nothing changed, no post data is updated.
      if (!dictionary.Any<KeyValuePair<string, string>>())
        return;
      RequestHelper.UpdatePostData(this.Form.FormContainer.CurrentFormNumber, dictionary, clearPostEvent);
    }

    protected override DataRecord GetCtlTreeRecord(HashSet<string> a_referencedPaths)
    {
      DataRecord ctlTreeRecord = base.GetCtlTreeRecord(a_referencedPaths);
      // Each value is read through a delegate only when requested. These read FormId,
      // LoadSubFormCondition and FormDataSource with this control as the context, whereas OnInit
      // uses the parent container.
      this.FillCtlTree(ctlTreeRecord, a_referencedPaths, new Dictionary<string, Func<object>>()
      {
        { "LoadSubFormCondition", (Func<object>) (() => (object) this.LoadSubFormCondition?.GetValue((IDynamicValueContext) this)) },
        { "FormId", (Func<object>) (() => (object) this.FormId.GetValue((IDynamicValueContext) this)?.Id) },
        { "FormDataSource", (Func<object>) (() => (object) this.FormDataSource?.GetValue((IDynamicValueContext) this)) },
        { "RenderContentOnly", (Func<object>) (() => (object) this.RenderContentOnly) }
      });
      return ctlTreeRecord;
    }
  }
}

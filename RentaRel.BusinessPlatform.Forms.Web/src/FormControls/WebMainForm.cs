using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Linq;
using System.Text;
using System.Web;
using System.Web.UI;
using RentaRel.archITekt.Core.Data;
using RentaRel.BusinessPlatform.Common;
using RentaRel.BusinessPlatform.Common.ActionFramework;
using RentaRel.BusinessPlatform.Common.DynamicValues;
using RentaRel.BusinessPlatform.Common.Navigation;
using RentaRel.BusinessPlatform.Common.Navigation.Parameters;
using RentaRel.BusinessPlatform.Common.Serialization;
using RentaRel.BusinessPlatform.Common.Web;
using RentaRel.BusinessPlatform.Common.Web.Controls;
using RentaRel.BusinessPlatform.Common.Web.Interfaces;
using RentaRel.BusinessPlatform.Common.Web.Utility;
using RentaRel.BusinessPlatform.DictionaryProvider;
using RentaRel.BusinessPlatform.Forms.Attributes;
using RentaRel.BusinessPlatform.Forms.ControlDefinitions;
using RentaRel.BusinessPlatform.Forms.ControlInterfaces.AdditionalInterfaces;
using RentaRel.BusinessPlatform.Forms.Web.Cache;
using RentaRel.BusinessPlatform.Forms.ControlInterfaces;
using RentaRel.BusinessPlatform.Forms.DataAccess;
using RentaRel.BusinessPlatform.Forms.Enums;
using RentaRel.BusinessPlatform.Forms.Serialization;
using RentaRel.BusinessPlatform.Forms.Validation;
using RentaRel.BusinessPlatform.Forms.Validation.Exceptions;
using RentaRel.BusinessPlatform.Forms.Validation.Validations;
using RentaRel.BusinessPlatform.Forms.Web.Actions;
using RentaRel.BusinessPlatform.Forms.Web.ActionSettings;
using RentaRel.BusinessPlatform.Forms.Web.Configuration;
using RentaRel.BusinessPlatform.Forms.Web.Contracts;
using RentaRel.BusinessPlatform.Forms.Web.EventArguments;
using RentaRel.BusinessPlatform.Forms.Web.Logging;
using RentaRel.BusinessPlatform.Forms.Web.Resources.Lang;
using RentaRel.BusinessPlatform.Forms.Web.UI;
using RentaRel.BusinessPlatform.Forms.Web.UtilControls.Configuration;
using RentaRel.BusinessPlatform.Forms.Web.Validation;
using RentaRel.BusinessPlatform.Rights.Contracts;
using RentaRel.VersionServer;
using RentaRel.BusinessPlatform.Forms.ActionData;
using RentaRel.Framework;
using RentaRel.Framework.Data;
using System.Data.Common;
using RentaRel.Framework.Dictionaries;
using RentaRel.Framework.Formula;
using RentaRel.Framework.Log;
using RentaRel.Framework.SystemInterfaces;
using RentaRel.Framework.UserMessages;
using RentaRel.BusinessPlatform.Application.Contracts;
using RentaRel.BusinessPlatform.Forms.Web.Utility;

namespace RentaRel.BusinessPlatform.Forms.Web.FormControls
{
	/// <summary>
	/// Typ reprezentuje formularz (zak³adkê) w systemie.
	/// </summary>
	[ControlDefinition(typeof(FormDefinition))]
	public class WebMainForm : WebPortlet, IMainFormRt
	{
		#region consts

		/// <summary>
		/// Form save forcing field identifier used on client side.
		/// </summary>
		private const string DDM_SAVE_FORCED_HF = "DDM_SAVE_FORCED_HF";

		#endregion

		#region Events

		///<summary>
		///The event that is raised, when an element instance is
		///being validated.
		///</summary>
		public event EventHandler<DataValidatedEventArgs> DataValidationStart;
		///<summary>
		///The event that is raised, when an element instance is
		///validated completly.
		///</summary>
		public event EventHandler<DataValidatedEventArgs> DataValidationCompleted;
		///<summary>
		///The event that is raised, before the validation completed event.
		///</summary>
		internal event EventHandler<DataValidatedEventArgs> DataValidationPreCompleted;
		///<summary>
		///The event that is raised, when an element instance is
		///being set.
		///</summary>
		public event EventHandler<DataValidatedEventArgs> DataSettingCompleted;
		///<summary>
		///The event that is raised, when an element instance is
		///being saved and before data mapping execution.
		///</summary>
		public event EventHandler<DataSavingEventArgs> DataSavingMappingExecution;
		///<summary>
		///The event that is raised, when an element instance is
		///being saved.
		///</summary>
		public event EventHandler<DataSavingEventArgs> DataSaving;
		///<summary>
		///The event that is raised, when the save action has 
		///been canceled.
		///</summary>
		public event EventHandler<DataSavingCanceledEventArgs> DataSavingCanceled;
		///<summary>
		///The event that is raised, when a problem occurs during saving data
		///to database.
		///</summary>
		public event EventHandler<DataSavingErrorEventArgs> DataSavingError;
		///<summary>
		///The event that is raised, when an element instance is
		///succesefully saved.
		///</summary>
		public event EventHandler<DataSavedEventArgs> DataSaved;
		///<summary>
		///Zdarzenie, które jest wywo³ywane, gdy stan tylko do odczytu kontrolki jest ustalony.
		///</summary>
		public event EventHandler<EventArgs> ReadOnlyModeCalculated;
		///<summary>
		///Zdarzenie, które jest wywo³ywane po poprawnym za³adowaniu formularza.
		///</summary>
		public event EventHandler<EventArgs> DataLoaded;
		///<summary>
		///The event that is raised, when the form starts rendering.
		///</summary>
		public event EventHandler<EventArgs> OnRenderStart;
		///<summary>
		///Zdarzenie, które jest wywo³ywane przy zakoñczeniu procesu inicjalizacij wszystkich kotnrolek na formularzu
		///</summary>
		public event EventHandler<EventArgs> ControlsInitialized;
		///<summary>
		///Zdarzenie, które jest wywo³ywane przy usuniêciu kontrolki z innej.
		///</summary>
		public event EventHandler<EventArgs> FormRemoved;
		///<summary>
		///Zdarzenie, które jest wywo³ywane przy wykryciu braku zgodnoœci miêdzy przyjêtymi do zapisu danymi a tymi, które zapisane s¹ w bazie danych.
		///</summary>
		public event EventHandler<EventArgs> DataModificationDetected;
		///<summary>
		///Zdarzenie, które jest wywo³ywane przy wymuszeniu przeladownania formularza (odswiezenia komponentow).
		///</summary>
		public event EventHandler<EventArgs> ReloadForm;

		#endregion

		#region Fields

		private int m_elementId = -1;

		private readonly IDataValidator m_iDataValidator;
		private IDataProxy m_iDataAccess;
		private BaseControlCollection m_tabControls = new BaseControlCollection();

		private FormViewer m_dfForm;

		private DisplayMode m_dmDisplayMode;

		private IVbpBasePage _vbpBasePage;
		public TempFileCache Cache;

		private readonly FormulaConfiguration m_FormulaConfiguration = new FormulaConfiguration();

		private bool _beforeActualValuesAlreadyFired;

		private readonly List<DataSourceInitializationInfo> m_dataSourceInit = new List<DataSourceInitializationInfo>();

		#endregion

		#region Properties

		/// <summary>
		/// Definition of the form.
		/// </summary>
		public new FormDefinition Definition => (FormDefinition)base.Definition;

		internal bool IsElementMerged { get; set; }

		/// <summary>
		/// Flag that enables accumulation of validation errors. When it is true function cannot finish validation
		/// process because of error occurrence (missing comma etc.)
		/// </summary>
		public bool StopProcessing { get; set; }

		/// <summary>
		/// Informacja o tym czy na formularzu znajduje siê sztywny podzia³ na grupy.
		/// </summary>
		public bool HasFormGroups { get; internal set; }

		/// <summary>
		/// Gets or sets the a_dh after data loaded.
		/// </summary>
		/// <value>The a_dh after data loaded.</value>
		public DynamicHandler AfterDataLoaded { get; set; }

		/// <summary>
		/// Gets or sets the data create handler
		/// </summary>
		/// <value>The after data create handler</value>
		public DynamicHandler AfterDataCreated { get; set; }

		/// <summary>
		/// Gets or sets the a_dh before set data.
		/// </summary>
		/// <value>The a_dh before set data.</value>
		public DynamicHandler BeforeSetData { get; set; }

		/// <summary>
		/// Gets or sets the pre render a_dh.
		/// </summary>
		/// <value>The a_dh pre rendering.</value>
		public DynamicHandler PreRenderDh { get; set; }

		/// <summary>
		/// Used to inform the system that ids should not be generated on the client side, for example loaded form contains custom controls.
		/// </summary>
		/// <value><c>true</c> if generation should be omitted; otherwise, <c>false</c>.</value>
		public bool DisableIDsGenerate { get; set; }

		/// <summary>
		/// Enables the possibility to compact the controls of a form within rows with a given maximum layout.
		/// The computational cost is high (measure before using), therefore it is off by default.
		/// </summary>
		/// <value><c>true</c> if the controls compaction should be used; otherwise, <c>false</c>.</value>
		public bool CompactControlsInRows { get; set; }

		/// <summary>
		/// Gets element to display
		/// </summary>
		public IDataElement DataElement => m_iDataAccess.Element;

		/// <summary>
		/// HttpContext.Current.Handler is used as a fallback for when the control is not yet
		/// attached to a page.
		/// </summary>
		public Page FormPage => this.Page ?? HttpContext.Current.Handler as Page;

		public IVbpBasePage VbpBasePage => _vbpBasePage ?? (_vbpBasePage = FormPage as IVbpBasePage);

		private ControlErrorList ErrorList { get; } = new ControlErrorList();

		public override VersionId FileId => FormVersion;

		internal override string ExtraName => string.Empty;
		internal FormDataStates DataState { get; private set; }

		public bool PrototypingMode { get; set; }

		public BeyondFormChangesMode BeyondFormChanges { get; set; }

		public ActionDataPanelDefinition ActionPanelDefinition { get; set; }

		public bool HasFailingErrors => ErrorList.Any(error => error.IsFailing);

		public string ComputedFormName => DynamicValue.GetValueOrDefault(FormName, this, string.Empty);

		public string ComputedTitle => DynamicValue.GetValueOrDefault(Title, this, string.Empty);

		internal override WebMainForm MyForm => this;

		/// <summary>
		/// Computed name of the business form.
		/// </summary>
		public DynamicValue<string> FormName { get; set; }

		/// <summary>
		/// Gets za³adowanych danych g³ównego BDM.
		/// </summary>
		public override IDataProxy DataAccess => m_iDataAccess;

		public StringCollection JavaScriptsToRun { get; } = new StringCollection();

		public DictionaryViewCache DictionaryViewCache { get; set; } = new DictionaryViewCache();

		public BaseControlCollection FormControls { get; } = new BaseControlCollection();

		public override List<DataSourceInitializationInfo> DataSourceInitializers => m_dataSourceInit;

		public override string AdditionalDataSource => string.Empty;

		/// <summary>
		/// Zwraca wartoœæ mówi¹c¹ o tym czy formularz jest wymuszony.
		/// </summary>
		public override bool? IsForced
		{
			get
			{
				// An unset value reads as false, so the getter never returns null.
				return m_bIsForced.HasValue && m_bIsForced.Value;
			}
			set
			{
				m_bIsForced = value;
			}
		}

		/// <summary>
		/// Gets or sets the dm display mode.
		/// </summary>
		/// <value>The dm display mode.</value>
		public DisplayMode DisplayMode
		{
			get
			{
                if (VbpBasePage.IsDesignMode && DataAccess.Element?.Id <= 0)
                    return DisplayMode.ReadOnly;

                return m_dmDisplayMode;
			}
			set
			{
				m_dmDisplayMode = value;
			}
		}

		public InputParameters Parameters { get; set; }

		/// <summary>
		/// Gets the container of form.
		/// </summary>
		/// <value>The form container.</value>
		public FormViewer FormContainer
		{
			get
			{
				// The nearest FormViewer ancestor is cached on first access; without one the form
				// cannot work and throws.
				if (m_dfForm == null)
				{
					for (Control c = Parent; c != null; c = c.Parent)
					{
						var formViewer = c as FormViewer;
						if (formViewer != null)
						{
							m_dfForm = formViewer;
							break;
						}
					}
					if (m_dfForm == null)
					{
						throw new Exception(FormsWeb.NiewlasciweOsadzenieElementowFormularza);
					}
				}
				return m_dfForm;
			}
		}

		/// <summary>
		/// Gets data valitration object.
		/// </summary>
		public IDataValidator Validator => m_iDataValidator;

		/// <summary>
		/// Informs whether the page is forced to be saved.
		/// </summary>
		public bool ForceSave => FormPage.Request.Form[DDM_SAVE_FORCED_HF] == "true";

		public override FormulaConfiguration Configuration => m_FormulaConfiguration;

		internal BaseControlCollection TabControls => m_tabControls;

		/// <summary>
		/// Sygnalizuje informacjê o tym czy aktualnie wyœwietlany dokument (poddokument) jest nowy.
		/// </summary>
		public bool IsDisplayedElementNew => m_iDataAccess.IsElementNew;

		/// <summary>
		/// Gets configuration for this view
		/// </summary>
		/// <value>Configuration container implementation.</value>
		public IFormsWebConfiguration DDMConfiguration => ObjectBuilder.GetInstance<IFormsWebConfiguration>();

		/// <summary>
		/// Sygnalizuje czy jest to pierwszorazowe wejœcie na stronê.
		/// </summary>
		public bool? FirstTime
		{
			get
			{
				return (bool?)ViewState["FT"];
			}
			set
			{
				ViewState["FT"] = value;
			}
		}

		/// <summary>
		/// Prze³¹cznik zapisu
		/// </summary>
		public bool Saved
		{
			get
			{
				return (bool?)ViewState["Saved"] == true;
			}
			set
			{
				ViewState["Saved"] = value;
			}
		}

		/// <summary>
		/// Returns an unique identifier for this control that is valid in a StateBag
		/// </summary>
		public string UniqueEntryIdKey => EntryId.ToString() + ID;

		/// <summary>
		/// Gets the entry id of the form
		/// </summary>
		/// <value>The form entry id.</value>
		public Guid EntryId
		{
			get
			{
				// The entry Guid is created lazily and kept in external view state, so it stays
				// the same across postbacks of one entry; it keys the temporary file cache and
				// UniqueEntryIdKey.
				var entryGuid = (string)GetFromExternalViewState("EG");
				if (entryGuid == null)
				{
					var newEntryGuid = Guid.NewGuid();
					AddToExternalViewState("EG", newEntryGuid.ToString());
					return newEntryGuid;
				}
				return Guid.Parse(entryGuid);
			}
		}

		public String[] UserRoles { get; set; }

		public DataElementInfo PrecedentElementInfo { get; set; }

		/// <summary>
		/// Gets or sets the element id to load.
		/// </summary>
		/// <value>The element id to load</value>
		public int ElementIdToLoad
		{
			get
			{
				return GetCurrentElementId() ?? m_elementId;
			}
			set
			{
				m_elementId = value;
			}
		}

		public VersionId FormVersion { get; private set; }
		public bool UseNewDataStructures { get; set; }

		/// <summary>
		/// Reference to the relation for main data source of form
		/// </summary>
		public DynamicValue<VersionId> DataSource { get; set; }

		/// <summary>
		/// Declared main data source structure of form
		/// </summary>
		public VtsSchemaSpec DeclaredDataStructure { get; set; }

		public VtsSchemaMapInPlace InitialMapping { get; set; }

		#region Files caches

		/// <summary>
		/// Dynamické výrazy na validace na úrovni formuláře
		/// </summary>
		public List<RelationValues> FormValidation { get; set; }

		/// <summary>
		/// Dynamické výrazy na validace SubForm konroly
		/// </summary>
		public Dictionary<WebBaseControl, List<RelationValues>> SubFormsValidation { get; set; }

		/// <summary>
		/// JavaScriptOnPage
		/// </summary>
		public string JavaScriptOnPage { get; set; }

		/// <summary>
		/// Pokud je definována vrací vrací instanci stanoveného práva (tolerovaná null hodnota).
		/// </summary>
		public DynamicValue<VersionId> Right { get; set; }

		public DynamicValue<bool> SaveObjectAccessLog { get; set; }

		#endregion

		internal bool IsAsyncFromQuery => PageHelper.IsQueryStringKeyPresent("Async") && PageHelper.GetBoolFromQueryString("Async");

		#endregion

		#region Constructors

		public WebMainForm(FormDefinition a_boForm, VersionId a_formVersion) : this(a_boForm)
		{
			this.FormVersion = a_formVersion;
		}

		private WebMainForm(FormDefinition a_boForm) : base(a_boForm)
		{
			m_iDataValidator = ObjectBuilder.GetInstance<IDataValidator>();

			UseNewDataStructures = a_boForm.UseNewDataStructures;
			if (UseNewDataStructures)
			{
				m_iDataAccess = new DataElementProxy(this, null);
			}
			else
			{
				m_iDataAccess = new DataAccessProxy();
			}

			// The validator is checked only after the data proxy is built, so a missing
			// IDataValidator registration ends construction with an exception.
			if (m_iDataValidator == null)
			{
                throw new NullReferenceException(FormsWeb.BladKonfiguracjiNieMoznaUtworzycInstancjiForm);
			}

			this.DeclaredDataStructure = a_boForm.DeclaredDataStructure;
			this.InitialMapping = a_boForm.InitialMapping;
			this.DataSource = a_boForm.DataSource;
			this.FormValidation = a_boForm.FormValidation;
			this.SubFormsValidation = new Dictionary<WebBaseControl, List<RelationValues>>();
			JavaScriptOnPage = a_boForm.JavaScriptOnPage;
			FormName = a_boForm.FormName;
			Right = a_boForm.Right;
			this.ActionPanelDefinition = a_boForm.ActionPanelDefinition;
			// The cache predicate is evaluated later, because upload controls register into
			// FormControls only after construction.
			Cache = new TempFileCache(() => this.FormControls.OfType<WebUploadControl>().Any() || this.FormControls.OfType<WebMultiUploadControl>().Any());
			AfterDataLoaded = a_boForm.AfterDataLoaded;
			BeforeSetData = a_boForm.BeforeSetData;
			PreRenderDh = a_boForm.PreRender;
			AfterDataCreated = a_boForm.AfterDataCreated;
			Parameters = new InputParameters();
			DisableIDsGenerate = a_boForm.DisableIDsGenerate;
			CompactControlsInRows = a_boForm.CompactControlsInRows;
			this.SaveObjectAccessLog = a_boForm.SaveObjectAccessLog;
				this.BeyondFormChanges = a_boForm.BeyondFormChanges;
		}
		#endregion

		#region Form specifics

		/// <summary>
		/// Clears the concurrency resolvers data.
		/// </summary>
		public void ClearConcurentSaveData()
		{
			FormDataCache.ClearAllEntries(this.Context.Session);
		}

		#endregion

		#region Methods

		internal void RegisterControl(WebBaseControl a_control)
		{
			FormControls.Add(a_control);
		}

		/// <summary>
		/// Waliduje relacje miêdzy polami formularza
		/// </summary>
		/// <param name="a_lValidationErrors">The _l validation errors.</param>
		/// <param name="a_rvtValidation">The _rvt validation.</param>
		/// <param name="a_lstRequiedValidations">The _LST requied validations.</param>
		/// <param name="a_callingControl">The calling control.</param>
		/// <param name="a_useInitialStructure">if true, the validation condition is based on base data structures; otherwise, the modified state structures</param>
		private void ExecuteValidationBetweenFields(ControlErrorList a_lValidationErrors, RequiedValidationType a_rvtValidation, List<Guid> a_lstRequiedValidations, WebBaseControl a_callingControl, bool a_useInitialStructure)
		{
			// Cross-field rules do not run for the specific-validation types, or when the form
			// defines no rules. By default only the form-level rules are validated against this
			// form.
			if (FormValidation == null || a_rvtValidation == RequiedValidationType.SpecificValidations || a_rvtValidation == RequiedValidationType.TempSpecificValidations
			    || a_rvtValidation == RequiedValidationType.SpecificValidationsSilent)
			{
				return;
			}

            var validations =
				new Dictionary<WebBaseControl, List<RelationValues>> { { this, FormValidation } };

			if (a_rvtValidation == RequiedValidationType.SpecificValidationsOnParentSubform && a_callingControl.ParentSubForm != null)
			{
				// These lookups use the indexer, so a parent subform with no entry in
				// SubFormsValidation throws KeyNotFoundException.
				validations = new Dictionary<WebBaseControl, List<RelationValues>> { { a_callingControl, SubFormsValidation[a_callingControl.ParentSubForm] } };
			}

			if (a_rvtValidation == RequiedValidationType.SpecificValidationsOnHierarchyOfSubforms && a_callingControl.ParentSubForm != null)
			{
				validations = new Dictionary<WebBaseControl, List<RelationValues>> { { this, SubFormsValidation[a_callingControl.ParentSubForm] } };
				FormControls.OfType<WebSubFormControl>().Where(a => a.IsMyParentSubform(a_callingControl.ParentSubForm)).ToList().ForEach(a =>
				{
					validations.Add(a, SubFormsValidation[a]);
				});
			}

			if (a_rvtValidation == RequiedValidationType.SpecificValidationsAllSubforms)
			{
				// With SpecificValidationsAllSubforms, every subform's rules are added on top of
				// the form-level rules.
				SubFormsValidation.Keys.ToList().ForEach(a =>
				{
					validations.Add(a, SubFormsValidation[a]);
				});
			}

			foreach (WebBaseControl control in validations.Keys)
			{
				// AddIfNotExist keeps the same error from being listed twice when rules overlap.
				a_lValidationErrors.AddIfNotExist(control.ValidateWithAdditionalFunctions(
					new List<IFormulaValidation>(validations[control]),
					a_rvtValidation,
					a_lstRequiedValidations,
					a_useInitialStructure));
			}
		}

		public void SetActualValues()
		{
			OnBeforeSetActualValues();

			foreach (DataBoundControl control in this.FormControls.DataBoundEnumerator())
			{
				SetValueOnControl(control);
			}

			(DataAccess as DataElementProxy)?.ApplyTreeChanges2Da();

			OnDataSettingCompleted(this.ErrorList);
		}

		internal void SetValueOnControl(DataBoundControl control)
		{
			try
			{
				control.SaveOnPostback();
			}
			catch (FieldValidationException exc)
			{
				control.IsIncorect = true;
				this.ErrorList.AddIfNotExist(new ControlError(exc.CallingControl != null ? (WebBaseControl)exc.CallingControl : control, exc.MessageText, true));
			}
		}

		protected override void OnUnload(EventArgs e)
		{
			// Temporary files for this entry are cleared at the end of every request, after Load
			// restored them in OnInit.
			Cache.Clear(EntryId);

			base.OnUnload(e);
		}

		/// <summary>
		/// Wykonuje walidacjê formularza
		/// </summary>
		/// <param name="a_bfadAction">Akcja która spowodowa³a walidacjê.</param>
		/// <param name="a_rvtValidation">Rodzaj walidacji</param>
		/// <param name="a_useInitialStructure">if true, the validation condition is based on base data structures; otherwise, the modified state structures. </param>
		/// <returns></returns>
		public ControlErrorList Validate(FormActionData a_bfadAction, RequiedValidationType a_rvtValidation, List<Guid> a_lstRequiedValidations, bool a_useInitialStructure, WebBaseControl a_callingControl = null)
		{
			RaisePreValidationEvents(a_rvtValidation);
			ValidateWithoutRaisingEvents(a_rvtValidation, a_lstRequiedValidations, a_useInitialStructure, a_callingControl);
			RaisePostValidationEvents(a_bfadAction, a_rvtValidation);
			return ErrorList;
		}

		public ControlErrorList ValidateWithoutRaisingEvents(RequiedValidationType a_rvtValidation, List<Guid> a_lstRequiedValidations, bool a_useInitialStructure, WebBaseControl a_callingControl)
		{
			ExecuteFieldValidations(a_rvtValidation, a_lstRequiedValidations, a_callingControl, a_useInitialStructure);
			ExecuteValidationBetweenFields(ErrorList, a_rvtValidation, a_lstRequiedValidations, a_callingControl, a_useInitialStructure);
			return ErrorList;
		}

		public void RaisePostValidationEvents(FormActionData a_bfadAction, RequiedValidationType a_rvtValidation)
		{
			OnDataValidationPreCompleted(ErrorList, a_rvtValidation);
			OnDataValidationCompleted(a_bfadAction, ErrorList, a_rvtValidation);
		}

		public void RaisePreValidationEvents(RequiedValidationType a_rvtValidation)
		{
			OnDataValidationStart(ErrorList, a_rvtValidation);
		}


		/// <summary>
		/// Metoda zapisuje dane do bazy danych
		/// </summary>
		/// <returns>True- zapis wykonany, false nie da sie wykonaæ zapisu</returns>
		public bool Save(FormActionData a_bfadAction)
		{
			// Saving goes ahead when there are no errors at all, or when every error is
			// non-failing and the client set the forced-save hidden field to "true". Any failing
			// error, or a non-failing error without forcing, falls through to the confirmation
			// dialog.
			if ((ErrorList.FailingErrorsCount == 0 && ErrorList.NotFailingErrorsCount == 0)
				//Jesli nie ma bledow krytycznych i sa bledy nie krytyczne
				//I jest wymuszenie zapisu
				//Nie ma sensu wtedy wyswietlac okienka z zamknieciem i bez
				|| (ErrorList.FailingErrorsCount == 0 && ErrorList.NotFailingErrorsCount > 0 && ForceSave))
			{
				// Each saving handler can veto the save by clearing SaveAllowed. The mapping
				// handlers run before tree changes are applied to the data access, and DataSaving
				// runs after, so a veto at either stage raises DataSavingCanceled and returns
				// false without writing anything.
				if (!OnDataSavingMappingExecution())
				{
					OnDataSavingCanceled();
					return false;
				}
				(DataAccess as DataElementProxy)?.ApplyTreeChanges2Da();
				if (!OnDataSaving())
				{
					OnDataSavingCanceled();
					return false;
				}
				try
				{
					m_iDataAccess.SaveElement();
					if (m_iDataAccess.Element != null)
					{
						// The saved Id is passed to the container, so a new record reloads under
						// its real Id on the next request; ElementIdToLoad prefers the view-state
						// value over m_elementId.
						FormContainer.SetCurrentElementId(m_iDataAccess.Element.Id);
					}		
					OnDataSaved(a_bfadAction);
					// The cached snapshot is replaced only after a successful save, so the form's
					// own write is not later reported as an outside change.
					FormDataCache.ClearAndStore(this, this.Context.Session);
				}
				catch (Exception exc)
				{
					// A save failure is swallowed and returns false unless a DataSavingError
					// handler sets Rethrow, in which case the original exception propagates.
					if (OnDataSavingError(exc))
					{
						throw;
					}
					return false;
				}
				return true;
			}
			RegisterConfirmDialog(a_bfadAction);
			return false;
		}

		private void RegisterConfirmDialog(FormActionData a_bfadAction)
		{
			//Jeœli nie ma krytycznych b³êdów i istniej¹ nien krytyczne b³êdy
			if (ErrorList.FailingErrorsCount == 0 && ErrorList.NotFailingErrorsCount > 0)
			{
				//Rejestracja skryptu na dialog
				DialogBoxControl.RegisterMyJs(a_bfadAction != null ? a_bfadAction.ValidationErrorMessage.GetValue(this) : Application.Contracts.Localization.ValidationErrorsHaveOccurredContinueSaving,
					Application.Contracts.Localization.Confirmation, PageHelper.GetEventTargetId(a_bfadAction),
					HttpContext.Current.Request["__EVENTARGUMENT"], cancelable: false, closable: true, functionToExecute: "SaveForced();");
			}
		}


		private void ExecuteFieldValidations(RequiedValidationType a_rvtValidation, List<Guid> a_lstRequiedValidations, WebBaseControl a_callingControl, bool a_useInitialStructure)
		{
			List<DataBoundControl> dbcToValidate = this.FormControls.DataBoundEnumerator().ToList();
			// For subform-scoped validation only controls in the calling control's parent subform
			// are checked, plus those in nested subforms for the hierarchy mode. Without a calling
			// control or a parent subform, every data-bound control is validated.
			if (a_rvtValidation == RequiedValidationType.SpecificValidationsOnParentSubform && a_callingControl != null && a_callingControl.ParentSubForm != null)
			{
				dbcToValidate = dbcToValidate.Where(a_control => a_control.ParentSubForm == a_callingControl.ParentSubForm).ToList();
			}
			if (a_rvtValidation == RequiedValidationType.SpecificValidationsOnHierarchyOfSubforms && a_callingControl != null && a_callingControl.ParentSubForm != null)
			{
				dbcToValidate = dbcToValidate.Where(a_control => a_control.ParentSubForm == a_callingControl.ParentSubForm).ToList();
				dbcToValidate.AddRange(this.FormControls.DataBoundEnumerator().ToList().Where(a_control => a_control.ParentSubForm != null && a_control.ParentSubForm.IsMyParentSubform(a_callingControl.ParentSubForm)).ToList());
			}

			foreach (DataBoundControl control in dbcToValidate)
			{
				try
				{
					if (!control.ShouldBeValidated())
						continue;

					if (!control.ValidateControl(new ControlValidationCtx(this.ErrorList, a_rvtValidation, a_lstRequiedValidations, a_useInitialStructure)))
					{
						control.IsIncorect = true;
					}
				}
				catch (FieldValidationException exc)
				{
					control.IsIncorect = true;
					this.ErrorList.AddIfNotExist(new ControlError(exc.CallingControl != null ? (WebBaseControl)exc.CallingControl : control, exc.MessageText, true));
				}
			}
		}
		#region Subcontrols registrating

		internal void RegisterTabControl(WebBaseControl a_control)
		{
			m_tabControls.Add(a_control);
		}

		#endregion

		internal void ConnectListSelection(WebSubListControl a_listWrapper)
		{
			FormContainer.ConnectListSelection(a_listWrapper);
		}

		internal void ConnectClientTab(WebTabControl a_clientTab)
		{
			FormContainer.ConnectClientTab(a_clientTab);
		}

		internal void ConnectFieldRelationData(WebRelationControl a_rd)
		{
			FormContainer.ConnectFieldRelationData(a_rd);
		}

		internal void ConnectFileUploader(WebUploadControl a_fileUploader)
		{
		}

		#region Private methods

		private int? GetCurrentElementId()
		{
			var currElementId = GetFromExternalViewState("CurrentElementId");
			if (currElementId is int)
			{
				return (int)currElementId;
			}
			return null;
		}

		private void Form_TransactionComplete(object sender, TransactionEventArgs e)
		{
			if (this.Page != null)
			{
				FormDataCache.ClearAndStore(this, this.Context.Session);
			}
		}

		private void OnReadOnlyModeCalculated()
		{
			if (ReadOnlyModeCalculated != null)
			{
				ReadOnlyModeCalculated(this, new EventArgs());
			}
		}

		private void OnDataValidationStart(ControlErrorList a_errorList, RequiedValidationType a_rvtValidation)
		{
			if (DataValidationStart != null)
			{
				DataValidationStart(this, new DataValidatedEventArgs { ErrorList = a_errorList, InfoList = new List<ControlInfo>(), ValidationType = a_rvtValidation });
			}
		}

		private void OnDataValidationCompleted(FormActionData a_bfadAction, ControlErrorList a_errorList, RequiedValidationType a_rvtValidation)
		{
			if (DataValidationCompleted != null)
			{
				DataValidationCompleted(this, new DataValidatedEventArgs { ErrorList = a_errorList, InfoList = new List<ControlInfo>(), ValidationType = a_rvtValidation, Data = a_bfadAction });
			}
		}

		/// <summary>
		/// On data validation pre completed.
		/// CAUTION!!! Currently for internal purposes only.
		/// </summary>
		/// <param name="a_errorList">The error list.</param>
		/// <param name="a_rvtValidation">The if the validations.</param>
		private void OnDataValidationPreCompleted(ControlErrorList a_errorList, RequiedValidationType a_rvtValidation)
		{
			if (DataValidationPreCompleted != null)
			{
				DataValidationPreCompleted(this, new DataValidatedEventArgs { ErrorList = a_errorList, InfoList = new List<ControlInfo>(), ValidationType = a_rvtValidation });
			}
		}

		internal void OnDataSettingCompleted(ControlErrorList a_errorList)
		{
			// DataSettingCompleted fires only once per request, and never after a save, since
			// DataState is then already DataSaved or beyond.
			if (DataState >= FormDataStates.DataSetted) return;
			if (DataSettingCompleted != null)
			{
				DataSettingCompleted(this, new DataValidatedEventArgs { ErrorList = a_errorList, InfoList = new List<ControlInfo>() });
			}
			DataState = FormDataStates.DataSetted;
		}

		private bool OnDataSavingMappingExecution()
		{
			var savingeventArgs = new DataSavingEventArgs();
			DataSavingMappingExecution?.Invoke(this, savingeventArgs);
			return savingeventArgs.SaveAllowed;
		}

		private bool OnDataSaving()
		{
			var savingeventArgs = new DataSavingEventArgs();
			DataSaving?.Invoke(this, savingeventArgs);
			return savingeventArgs.SaveAllowed;
		}

		private void OnDataSavingCanceled()
		{
			if (DataSavingCanceled != null)
			{
				DataSavingCanceled(this, new DataSavingCanceledEventArgs());
			}
		}

		private bool OnDataSavingError(Exception a_savingException)
		{
			var args = new DataSavingErrorEventArgs { SavingException = a_savingException };

			if (DataSavingError != null)
			{
				DataSavingError(this, args);
			}
			return args.Rethrow;
		}
		private void OnDataSaved(FormActionData a_data)
		{
			if (DataSaved != null)
			{
				DataSaved(this, new DataSavedEventArgs { Data = a_data });
			}
			DataState = FormDataStates.DataSaved;
		}

		internal void OnControlsInitialized(EventArgs a_e)
		{
			ControlsInitialized?.Invoke(this, a_e);
		}

		internal void OnFormRemoved()
		{
			StopProcessing = true;
			FormRemoved?.Invoke(this, EventArgs.Empty);
		}

		internal void OnDataModificationDetected()
		{
			DataModificationDetected?.Invoke(this, EventArgs.Empty);
		}

		private void OnDataLoaded()
		{
			if (DataLoaded != null)
			{
				DataLoaded(this, new EventArgs());
			}
			DataState = FormDataStates.DataLoaded;
		}

		public void OnFormReload()
		{
			ReloadForm?.Invoke(this, EventArgs.Empty);
		}

		private void OnAfterDataLoaded()
		{
			if (AfterDataLoaded != null)
			{
				AfterDataLoaded.Invoke(DynamicContext);
			}
		}

		private void OnAfterDataCreated()
		{
			if (AfterDataCreated != null)
			{
				AfterDataCreated.Invoke(DynamicContext);
			}
		}

		private void OnBeforeSetActualValues()
		{
			// The BeforeSetData handler runs at most once per request, whether it is first reached
			// from SetActualValues or from OnPreRender. WasThereAnyAction is restored afterwards
			// so the handler's own changes do not count as a user action.
			if (_beforeActualValuesAlreadyFired) return;
			_beforeActualValuesAlreadyFired = true;
			var anyAction = WasThereAnyAction;
			if (BeforeSetData != null)
				BeforeSetData.Invoke(DynamicContext);
			WasThereAnyAction = anyAction;
		}

		protected override void OnInit(EventArgs e)
		{
			// For an async request the form ID is set to the entry Guid in "N" format, which is 32
			// hex digits with no hyphens, so every open entry of the same form gets a distinct
			// control ID.
			if (IsAsyncFromQuery)
			{
				IsAsynchronous = true;
				Form.ID = Form.EntryId.ToString("N");
			}
			// The element has to be loaded before anything below, since the formula configuration,
			// the rights check, the IsElementNew test and the snapshot all read DataAccess.
			DataAccess.LoadElement(this, ElementIdToLoad, PrecedentElementInfo, this.SaveObjectAccessLog.GetValue(this), Name);

			var formulaConfigurationFiller = ObjectBuilder.GetInstance<IFormulaConfigurationFiller>();
			formulaConfigurationFiller.FillFormulaConfigurationWithCommonValues(this, m_FormulaConfiguration);
			formulaConfigurationFiller.FillFormulaConfigurationWithDataElement(this, m_FormulaConfiguration);

			// Rights are checked after the element is loaded and the formula configuration is
			// filled, so the rights rules can read record data. DisplayMode also depends on the
			// loaded element, because design mode with an element Id of zero or less forces
			// ReadOnly.
			if (!ObjectBuilder.GetInstance<IFormRights>().HasRights(this, DisplayMode, this))
			{
				throw new UnauthorizedAccessException(Application.Contracts.Localization.AccessDeniedToViewTheForm);
			}

			if (DataAccess.IsElementNew)
			{
				OnAfterDataCreated();
			}

			// The snapshot is stored before the handlers below run, so changes made by
			// AfterDataLoaded are not seen as outside modifications on the next request. After
			// each completed transaction, Form_TransactionComplete refreshes the same snapshot.
			FormDataCache.Store(this, this.Context.Session);
			DataContext.Current().TransactionComplete += Form_TransactionComplete;
			OnDataLoaded();
			OnAfterDataLoaded();
			base.OnInit(e);
			this.Cache.Load(EntryId);

			bool forcedReload;
			// Outside-change detection is skipped when the mode is DetectDataModification and when
			// the request was transferred. Otherwise DataModificationDetected is raised if the
			// cached snapshot differs, except when the cache reports a forced reload and the mode
			// is not AlwaysReload.
			if (this.BeyondFormChanges != BeyondFormChangesMode.DetectDataModification && !RequestHelper.IsTransferred && FormDataCache.IsChanged(this, this.Context.Session, out forcedReload))
			{
				if (this.BeyondFormChanges == BeyondFormChangesMode.AlwaysReload || !forcedReload)
				{
					OnDataModificationDetected();
				}
			}
		}

		protected override void OnLoad(EventArgs e)
		{
			base.OnLoad(e);

			// FirstTime is true only on the request where the view-state value is still unset;
			// from then on it stays false.
			FirstTime = !FirstTime.HasValue;
			Saved = false;
		}

		public event EventHandler BeforeMerge;

		public event EventHandler AfterMerge;

		protected override void OnPreRender(EventArgs e)
		{
			OnBeforeSetActualValues();

			BeforeMerge?.Invoke(this, EventArgs.Empty);
			(DataAccess as DataElementProxy)?.MergeIfNeeded();
			AfterMerge?.Invoke(this, EventArgs.Empty);

			if (PreRenderDh != null)
				PreRenderDh.Invoke(DynamicContext);
			base.OnPreRender(e);
			// The forced-save field is emitted as "false" on every render, so forcing applies to a
			// single postback only.
			ClientScriptProxy.Current.RegisterHiddenField(this, DDM_SAVE_FORCED_HF, "false");
			ClientScriptProxy.Current.RegisterHiddenField(this, "__SCROLLPOSITIONY", this.Page.Request.Form["__SCROLLPOSITIONY"]);
			ClientScriptProxy.Current.RegisterHiddenField(this, "__SCROLLPOSITIONX", this.Page.Request.Form["__SCROLLPOSITIONX"]);
		}

		protected override void Render(HtmlTextWriter a_writer)
		{
			if (OnRenderStart != null)
				OnRenderStart(this, new EventArgs());

			// calls outer function after short timeout (it is necessary to wait for all dynamically added scripts to be registered)
			JsArgumentsHelper.AddSimpleJs(Page, "var t=setTimeout(function(){FormReady();clearTimeout(t);},200);");
			base.Render(a_writer);

			// The flag in Page.Items makes the startup scripts emit once per page even when
			// several forms render. Scripts queued by later forms are then never emitted.
			if (!Page.Items.Contains("StartupScripts"))
			{
				var jsCode = new StringBuilder();
				if (!string.IsNullOrEmpty(JavaScriptOnPage))
				{
					jsCode.Append(JavaScriptOnPage);
				    jsCode.Append(JavaScriptOnPage.EndsWith(";") ? string.Empty : ";");
					jsCode.Append("\n");
				}
				JavaScriptsToRun.Add(jsCode.ToString());

				var sScript = new StringBuilder();
				foreach (string script in JavaScriptsToRun)
				{
					// Each queued script is given a trailing semicolon when it lacks one, so the
					// concatenated scripts still parse as separate statements; for example "a()"
					// and "b();" become "a();b();".
					sScript.Append(script.EndsWith(";") ? script : script + ";");
				}
				sScript.AppendLine();
				Page.Items["StartupScripts"] = true;
				JsArgumentsHelper.AddDomReady(Page, sScript.ToString());
			}
		}

		public override void ComputeControlReadOnlyMode()
		{
			base.ComputeControlReadOnlyMode();
			OnReadOnlyModeCalculated();
		}

		#endregion

        /// <summary>
        /// Exposes the form-level settings to the control tree record; each value is wrapped in a
        /// delegate so only the paths listed in the referenced set need to be evaluated. Dynamic
        /// values are resolved against this form, and for DataSource and Right only the resolved Id
        /// is stored, or null when the value or its result is null.
        /// </summary>
        protected override VTS2.Base.Data.DataRecord GetCtlTreeRecord(HashSet<string> a_referencedPaths)
        {
            var ctlTree = base.GetCtlTreeRecord(a_referencedPaths);

            FillCtlTree(ctlTree, a_referencedPaths, new Dictionary<string, Func<object>>
            {
                { nameof(BeyondFormChanges), () => BeyondFormChanges.ToString() },
                { nameof(UseNewDataStructures), () => UseNewDataStructures },
                { nameof(DataSource), () => DataSource?.GetValue(this)?.Id },
                { nameof(JavaScriptOnPage), () => JavaScriptOnPage },
                { nameof(FormName), () => FormName?.GetValue(this) },
                { nameof(Right), () => Right?.GetValue(this)?.Id },
                { nameof(DisableIDsGenerate), () => DisableIDsGenerate },
                { nameof(CompactControlsInRows), () => CompactControlsInRows },
                { nameof(SaveObjectAccessLog), () => SaveObjectAccessLog?.GetValue(this) }
            });

            return ctlTree;
        }

        #endregion
    }
}

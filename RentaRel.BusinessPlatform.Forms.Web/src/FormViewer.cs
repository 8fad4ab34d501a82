namespace RentaRel.BusinessPlatform.Forms.Web
{
    using System;
    using System.Collections.Generic;
    using System.Diagnostics;
    using System.Linq;
    using System.Web.UI;
    using archITekt.Core.Data;
    using Common.ActionFramework;
    using Common.DynamicValues;
    using Common.Enums;
    using Common.Navigation;
    using Common.Navigation.Data;
    using Common.Navigation.Parameters;
    using Common.Web;
    using Common.Web.ActionFramework;
    using ControlDefinitions;
    using DataAccess;
    using EventArguments;
    using Exceptions;
    using Framework;
    using Framework.Data;
    using FormControls;
    using Framework.Log;
    using Lists.Web.Interfaces;
    using State;
    using UtilControls;
    using VersionServer;
    using Resources.Lang;
    using Contracts;
    using VTS2.Base.Data;
    using VTS2.Base.Expression;
    using RentaRel.BusinessPlatform.Forms.ControlInterfaces;

    /// <summary>
    /// Kontrolka wyświetlająca formularz.
    /// </summary>
    public class FormViewer : ElementViewerControl<FormNavigationData, FormState>, IExpressionValueContext, IDynamicValueContext
    {  
        /// <summary>
        /// Kontrolka wykonująca zapisywanie danych
        /// </summary>
        private readonly DataChangeVerificatorControl _verificatorControl = new DataChangeVerificatorControl();

        /// <summary>
        /// Kontrolka wykonująca mapowanie clientIds
        /// </summary>
        private readonly ClientIdMappingControl _clientIdMappingControl = new ClientIdMappingControl();

        /// <summary>
        /// Podłączone kontrolki list
        /// </summary>
        private readonly List<WebSubListControl> _listWrappers = new List<WebSubListControl>();

        /// <summary>
        /// Podłączone kontrolki zakładek
        /// </summary>
        private readonly List<WebTabControl> _clientTabList = new List<WebTabControl>();

        /// <summary>
        /// This single cache is shared across every control and request. ClearFormsCache empties it
        /// for all of them.
        /// </summary>
        private static readonly FormsCache _cache = new FormsCache(true, true, true);

        /// <summary>
        /// Konstruktor.
        /// </summary>
        public FormViewer()
        {   
        }

        /// <summary>
        /// Zdarzenie zachodzące po zakończeniu ustawiania danych
        /// </summary>
        public event EventHandler<DataValidatedEventArgs> DataSettingCompleted;

        /// <summary>
        /// Zdarzenie zachodzące po zakończeniu walidacji danych
        /// </summary>
        public event EventHandler<DataValidatedEventArgs> DataValidationCompleted;

        /// <summary>
        /// Zdarzenie zachodzące podczas wykonywania mapowania w formularzu.
        /// Przeznczone do podpięcia w przypadku korzystania z Formow pod forma modala
        /// </summary>
        public event EventHandler<DataSavingEventArgs> DataSavingMappingExecution;

        /// <summary>
        /// Zdarzenie zachodzące podczas procesu zapisu danych
        /// </summary>
        public event EventHandler<DataSavingEventArgs> DataSaving;

        /// <summary>
        /// Zdarzenie zachodzące podczas anulowania procesu zapisu danych
        /// </summary>
        public event EventHandler<DataSavingCanceledEventArgs> DataSavingCanceled;

        /// <summary>
        /// Zdarzenie zachodzące podczas błędu zapisywania danych
        /// </summary>
        public event EventHandler<DataSavingErrorEventArgs> DataSavingError;

        /// <summary>
        /// Zdarzenie zachodzące po zakończeniu zapisu danych
        /// </summary>
        public event EventHandler<DataSavedEventArgs> DataSaved;

        /// <summary>
        /// Zdarzenie występujące po aktualizacji trybu tylko do odczytu
        /// </summary>
        public event EventHandler<EventArgs> ReadOnlyModeCalculated;

        /// <summary>
        /// Zdarzenie występujące po załadowaniu danych
        /// </summary>
        public event EventHandler<EventArgs> DataLoaded;

        /// <summary>
        /// Wybranie akcji zdefiniowanej w formularzu lub na jego panelu akcji
        /// </summary>
        public event EventHandler<ActionDataEventArgs> FormDynamicHandler;

        /// <summary>
        /// Wybranie akcji zdefiniowanej dla kontrolki listy na formularzu
        /// </summary>
        public event EventHandler<ActionDataEventArgs> ListDynamicHandler;

        /// <summary>
        /// Wybranie akcji zdefiniowanej dla kontrolki listy na formularzu, zdarzenie zachodzi przed PreRender listy
        /// </summary>
        public event EventHandler<ActionDataEventArgs> ListPreRenderStart;

        /// <summary>
        /// Wybranie akcji zdefiniowanej dla kontrolki listy na formularzu, zdarzenie zachodzi przed Reset listy
        /// </summary>
        public event EventHandler<ActionDataEventArgs> ListResetStart;

        /// <summary>
        /// Wybranie akcji zdefiniowanej dla kontrolki listy na formularzu, zdarzenie zachodzi po Reset listy
        /// </summary>
        public event EventHandler<ActionDataEventArgs> ListResetEnd;

        /// <summary>
        /// Zdarzenie nakładane przy pracy engine, służące do modyfikacji nazwy wyświetlanej w przypadku pól NR_ŁPP 
        /// i występującej zmiany wartości pola typu relation.lub innych pól wykorzystywanych do obliczania NR_LPP
        /// </summary>
        public event EventHandler<FieldRelationDataEventArgs> RelationElementChanging;

        /// <summary>
        /// Zdarzenie nakładane przy pracy engine, służące do modyfikacji nazwy wyświetlanej w przypadku pól NR_ŁPP 
        /// i występującej zmiany wartości pola typu relation lub innych pól wykorzystywanych do obliczania NR_LPP
        /// </summary>
        public event EventHandler<FieldRelationDataEventArgs> RelationElementChanged;

        /// <summary>
        /// Zdarzenie nakładane przy pracy engine, służące do modyfikacji nazwy wyświetlanej w przypadku pól NR_ŁPP 
        /// i występującej operacji usunięcia wartości pola typu relation lub innych pól wykorzystywanych do obliczania NR_LPP
        /// </summary>
        public event EventHandler<FieldRelationDataEventArgs> RelationElementDeleting;

        /// <summary>
        /// Zdarzenie nakładane przy pracy engine, służące do modyfikacji nazwy wyświetlanej w przypadku pól NR_ŁPP 
        /// i występującej operacji usunięcia wartości pola typu relation lub innych pól wykorzystywanych do obliczania NR_LPP
        /// </summary>
        public event EventHandler<FieldRelationDataEventArgs> RelationElementDeleted;

        /// <summary>
        /// Zdarzenie wywoływane po przełączeniu formularza - wywoływane po zbudowaniu nowego formularza
        /// </summary>
        public event EventHandler<EventArgs> FormSwitched;

        internal int CurrentFormNumber
        {
            // Defaults to 0 when nothing is stored yet, so the first SwitchForm on a fresh control
            // yields 1.
            get { return (int)(this.ViewState["CurrentFormNumber"] ?? 0); }
            set
            {
                this.ViewState["CurrentFormNumber"] = value;
            }
        }

        /// <summary>
        /// Zwraca wyświetlony panel akcji
        /// </summary>
        // ReSharper disable once MemberCanBePrivate.Global
        public FormActionPanel ActualFormActionPanel { get; private set; }

        /// <summary>
        /// Zwraca wyświetlany formularz.
        /// </summary>
        public WebMainForm ActualForm { get; private set; }

        /// <summary>
        /// Stan kontrolki.
        /// </summary>
        public FormState State { get; private set; } = new FormState();

        /// <summary>
        /// Tryb wyświetlania formularza.
        /// </summary>
        public DisplayMode DisplayMode
        {
            // Both ActualForm and ActualFormActionPanel must already exist. Setting this before a
            // form is displayed throws NullReferenceException.
            set
            {
                ActualForm.DisplayMode = value;
                ActualFormActionPanel.ActionPanel.Mode = value;
            }
        }

        /// <summary>
        /// Wyświetla formularz.
        /// </summary>
        /// <param name="navigationData">Parametry nawigacyjne definiujące wyświetlany formularz.</param>
        public override void DisplayElement(FormNavigationData navigationData)
        {
            // DisplayElement and SwitchElement validate input the same way. They differ only when
            // FormId is missing.
            if (navigationData == null)
            {
                throw new ArgumentNullException(nameof(navigationData), @"Nie przekazane parametry nawigacyjne");
            }

            if (navigationData.ElementId == null)
            {
                throw new ArgumentNullException(nameof(FormNavigationData.ElementId), @"Identyfikator elementu nieokreślony");
            }

            // A precedent element is passed only when both its id and its structure version are
            // present. Either one alone is ignored.
            DataElementInfo precedentElementInfo = null;
            if (navigationData.PrecedentElementId != null && navigationData.PrecedentElementStructureVersion != null)
            {
                precedentElementInfo =
                    new DataElementInfo
                    {
                        ElementId = navigationData.PrecedentElementId,
                        StructureVersion = navigationData.PrecedentElementStructureVersion,
                        PrecedentElementRelationPath = navigationData.PrecedentElementRelationPath
                    };
            }

            // With no form id this returns without changing anything. SwitchElement removes the
            // current form instead.
            if (navigationData.FormId == null || navigationData.FormId.Id == Guid.Empty)
            {
                return;
            }

            // A nullable ElementId is cast here. It was checked for null above, so the cast cannot
            // fail.
            DisplayForm(
                navigationData.FormId,
                (int)navigationData.ElementId,
                navigationData.FormMode,
                precedentElementInfo,
                navigationData.Parameters,
                navigationData.RefreshData);
        }

        /// <summary>
        /// Przełącza wyświetlany element na inny.
        /// </summary>
        /// <param name="data">Parametry nawigacyjne definiujące wyświetlany formularz.</param>
        public void SwitchElement(FormNavigationData data)
        {
            if (data == null)
            {
                throw new ArgumentNullException(nameof(data), @"Nie przekazane parametry nawigacyjne");
            }

            if (data.ElementId == null)
            {
                throw new ArgumentNullException(nameof(FormNavigationData.ElementId), @"Identyfikator elementu nieokreślony");
            }

            DataElementInfo precedentElementInfo = null;
            if (data.PrecedentElementId != null && data.PrecedentElementStructureVersion != null)
            {
                precedentElementInfo =
                    new DataElementInfo
                    {
                        ElementId = data.PrecedentElementId,
                        StructureVersion = data.PrecedentElementStructureVersion,
                        PrecedentElementRelationPath = data.PrecedentElementRelationPath
                    };
            }

            // A missing or empty form id clears the viewer instead of showing a form.
            if (data.FormId == null || data.FormId.Id == Guid.Empty)
            {
                RemoveForm();
                return;
            }

            SwitchForm(
                data.FormId,
                (int)data.ElementId,
                data.FormMode,
                precedentElementInfo,
                data.Parameters,
                data.RefreshData);
        }

        /// <summary>
        /// Usuwa formularz.
        /// </summary>
        public void RemoveForm()
        {
            // Controls.Contains on a null ActualForm is false, so calling this with no form shown
            // does nothing.
            if (Controls.Contains(ActualForm))
            {   
                // The form is told it is being removed before it leaves Controls, so it can still
                // reach its parent.
                ActualForm.OnFormRemoved();
                Controls.Remove(ActualForm);
                ActualForm = null;
            }

            if (!Controls.Contains(ActualFormActionPanel))
            {
                return;
            }

            Controls.Remove(ActualFormActionPanel);
            ActualFormActionPanel = null;
        }

        /// <summary>
        /// Przeładowuje aktualnie wyświetlany formularz
        /// </summary>
        public void ReloadForm()
        {
            // This captures the list and tab states and the form number into State before the form
            // is torn down, so they survive the rebuild. AdjustState also writes the snapshot's
            // number back into ViewState.
            AdjustState(SnapshotState());
            // SwitchForm increments CurrentFormNumber, so this decrement keeps the reloaded form
            // on the same ID. With ID "fv" and number 3, the reloaded form is again "fv3" rather
            // than "fv4".
            CurrentFormNumber--;
            SwitchForm(
                ActualForm.FormVersion,
                ActualForm.DataAccess.Element.Id,
                ActualForm.DisplayMode,
                null,
                ActualForm.Parameters,
                true);
        }

        /// <summary>
        /// Przełącza formularz na inny
        /// </summary>
        /// <param name="formVersionId">Id wersji formularza</param>
        /// <param name="elementId">Id elementu na którym operuje nowy formularz</param>
        /// <param name="displayMode">Tryb w jakim formatka wyświetla element</param>
        /// <param name="precedentElement">Precedentny element rozszerzony o informację jak poprzedni element wskazuje na obecny</param>
        /// <param name="parameters">Parametry wejściowe formularza</param>
        /// <param name="dataAccessRefresh">Flaga informująca o konieczności odświeżenia DataAccess</param>
        public void SwitchForm(
            VersionId formVersionId,
            int elementId,
            DisplayMode displayMode,
            DataElementInfo precedentElement = null,
            InputParameters parameters = null,
            bool dataAccessRefresh = false)
        {
           // Each switch gets a new number, and InitializeForm builds the form ID from it. With ID
           // "fv", going from number 3 to 4 renames the form from "fv3" to "fv4", so the new form
           // never shares the old form's ID.
           CurrentFormNumber++;
            // The old form and its panel must come out of Controls before DisplayForm adds the new
            // ones. Otherwise both forms would sit in the control tree at once.
            RemoveForm();
            SetCurrentElementId(elementId);
            DisplayForm(formVersionId, elementId, displayMode, precedentElement, parameters, dataAccessRefresh);
            // FirstTime is set only after DisplayForm has built and added the form, because
            // ActualForm is replaced inside DisplayForm.
            ActualForm.FirstTime = true;
            OnFormSwitched(EventArgs.Empty);
        }
        
        /// <summary>
        /// Przełącza formularz na inny. Wersja załadująca przekazaną definicję
        /// </summary>
        /// <param name="formDefinition">Definicja formularza</param>
        /// <param name="elementId">Id elementu na którym operuje nowy formularz</param>
        /// <param name="displayMode">Tryb w jakim formatka wyświetla element</param>
        /// <param name="precedentElement">Precedentny element rozszerzony o informację jak poprzedni element wskazuje na obecny</param>
        /// <param name="parameters">Parametry wejściowe formularza</param>
        /// <param name="dataAccessRefresh">Flaga informująca o konieczności odświeżenia DataAccess</param>
        public void SwitchForm(
            FormDefinition formDefinition, 
            int elementId, 
            DisplayMode displayMode, 
            DataElementInfo precedentElement, 
            InputParameters parameters, 
            bool dataAccessRefresh = false)
        {
            // This follows the same rules as the other overload. The number is incremented before
            // display so the new form gets a distinct ID.
            CurrentFormNumber++;
            RemoveForm();
            SetCurrentElementId(elementId);
            DisplayForm(formDefinition, elementId, displayMode, precedentElement, parameters, dataAccessRefresh);
            ActualForm.FirstTime = true;
            OnFormSwitched(EventArgs.Empty);
        }
        

        /// <summary>
        /// Czyści cache FormsCache
        /// </summary>
        public static void ClearFormsCache()
        {
            // This affects every FormViewer in the process, not only the current one.
            _cache.Clear();
        }

        /// <summary>
        /// Wyświetla formularz.
        /// </summary>
        /// <param name="formVersionId">Id wersji formularza</param>
        /// <param name="elementId">Id elementu na którym operuje formularz</param>
        /// <param name="displayMode">Tryb w jakim formatka wyświetla element</param>
        /// <param name="precedentElement">Precedentny element rozszerzony o informację jak poprzedni element wskazuje na obecny</param>
        /// <param name="parameters">Parametry wejściowe formularza</param>
        /// <param name="dataAccessRefresh">Flaga informująca o konieczności odświeżenia DataAccess</param>
        /// <exception cref="ArgumentOutOfRangeException">Nie obsługiwany typ kontrolki formularza</exception>
        public void DisplayForm(
            VersionId formVersionId,
            int elementId,
            DisplayMode displayMode = DisplayMode.EditMode,
            DataElementInfo precedentElement = null,
            InputParameters parameters = null,
            bool dataAccessRefresh = false)
        {
            var formContext = DataContext.Current();
            // _cache is static, so definitions and their validation results are shared by all
            // FormViewer instances in the application.
            var cacheEntry = _cache.GetValidDefinition(formVersionId, null, null, false, new List<RecordSpec>(), false);

            // Warnings block display as well as errors, because every status at or above Warning
            // throws.
            if (cacheEntry.ValidationResult.Status >= RentaRel.archITekt.Core.Integrity.IntegrityStatus.Warning)
            {
                var faults = cacheEntry.ValidationResult.CheckItems.Where(i => (RentaRel.archITekt.Core.Integrity.IntegrityStatus)i.Status >= RentaRel.archITekt.Core.Integrity.IntegrityStatus.Warning).ToList();
                 
                // Each fault becomes one entry numbered from 0. For example, "0: message",
                // followed by the target name and the exception text, each on its own line. A null
                // TargetName or Exception adds nothing, because Insert on null is never called and
                // the interpolation renders null as empty.
                throw new FormValidationException(
                    cacheEntry.ValidationResult.Status,
                    $"{FormsWeb.WystapilBladPodczasWalidacjiDefinicjiFormularza} Count={faults.Count}",
                    faults.Select((i, n) => $"{n}: {i.Message}{i.TargetName?.Insert(0, "\r\n")}{i.Exception?.ToString().Insert(0, "\r\n")}"));
            }

            ActualForm = GetForm(cacheEntry.Definition, formVersionId);

            InitializeForm(ActualForm, elementId, displayMode, precedentElement, parameters, dataAccessRefresh);
        }

        /// <summary>
        /// Wyświetla formularz definiowany przez przekazane obiekty.
        /// </summary>
        /// <param name="formVersionDefinition">Definicja formularza</param>
        /// <param name="elementId">Id elementu na którym operuje formularz</param>
        /// <param name="displayMode">Tryb w jakim formatka wyświetla element</param>
        /// <param name="precedentElement">Precedentny element rozszerzony o informację jak poprzedni element wskazuje na obecny</param>
        /// <param name="parameters">Parametry wejściowe formularza</param>
        /// <param name="dataAccessRefresh">Flaga informująca o konieczności odświeżenia DataAccess</param>
        /// <exception cref="ArgumentOutOfRangeException">Nie obsługiwany typ kontrolki formularza</exception>
        public void DisplayForm(
            FormDefinition formVersionDefinition,
            int elementId,
            DisplayMode displayMode = DisplayMode.EditMode,
            DataElementInfo precedentElement = null,
            InputParameters parameters = null,
            bool dataAccessRefresh = false)
        {
            // A passed-in definition bypasses the cache and its integrity check. It is given an
            // empty version id, so this form carries no real version.
            ActualForm = GetForm(formVersionDefinition, new VersionId(Guid.Empty));

            InitializeForm(ActualForm, elementId, displayMode, precedentElement, parameters, dataAccessRefresh);
        }

        /// <summary>
        /// Buduje obiekty web z definicji formularza
        /// </summary>
        /// <param name="form">Definicja formularza, z której ma być wygenerowany formularz web</param>
        /// <param name="version">Id wersji formularza</param>
        /// <returns>Obiekt web generowany z definicji formularza</returns>
        private WebMainForm GetForm(IMainForm form, VersionId version)
        {
            var stopWatch = new Stopwatch();
            // The stopwatch only runs when debug logging is on, so the timing costs nothing
            // otherwise.
            if (Logger.IsDebugEnabled())
            {
                stopWatch.Start();
            }
            // The cast sits outside the try, so an IMainForm that is not a FormDefinition throws
            // InvalidCastException rather than FormLoadingException.
            var formDefinition = (FormDefinition)form;
            WebMainForm ret;
            try
            {
                ret = new WebMainForm(formDefinition, version);
            }
            catch (Exception e)
            {
                // Any failure while building the web objects is wrapped here, and the original
                // exception is kept as the inner exception.
                throw new FormLoadingException(FormsWeb.WystapilBladPrzyGeneracjiObiektowWebZDefinicjiFormularza, e);
            }

            if (Logger.IsDebugEnabled())
            {
                stopWatch.Stop();
                Logger.LogDebug(string.Format(FormsWeb.GeneracjaObiektowWebZDefinicjiFormularza0, stopWatch.ElapsedMilliseconds));
            }

            return ret;
        }

        /// <summary>
        /// Inicjalizacja formularza
        /// </summary>
        /// <param name="form">Formularz web</param>
        /// <param name="elementId">Wskaźnik do elementu formularza</param>
        /// <param name="displayMode">Tryb w jakim formatka wyświetla element</param>
        /// <param name="precedentElement">Precedentny element rozszerzony o informację jak poprzedni element wskazuje na obecny</param>
        /// <param name="parameters">Parametry wejściowe formularza</param>
        /// <param name="dataAccessRefresh">Flaga informująca o konieczności odświeżenia DataAccess</param>
        private void InitializeForm(
            WebMainForm form,
            int elementId,
            DisplayMode displayMode,
            DataElementInfo precedentElement,
            InputParameters parameters,
            bool dataAccessRefresh = false)
        {
            // Both callers assign ActualForm to the same object as form just before this call, so
            // ActualForm and form are interchangeable here.
            if (dataAccessRefresh)
            {
                ActualForm.DataAccess.Refresh(ActualForm);
            }

            form.DataLoaded += FormDataLoaded;
            form.DataSavingMappingExecution += FormDataSavingMappingExecution;
            form.DataSaving += FormDataSaving;
            form.DataSaved += RootControlDataSaved;
            form.DataSavingCanceled += FormDataSavingCanceled;
            form.DataSavingError += FormDataSavingError;
            form.DataSettingCompleted += FormDataSettingCompleted;
            form.DataValidationCompleted += FormDataValidationCompleted;
            form.ReadOnlyModeCalculated += FormReadOnlyModeCalculated;
            form.DataModificationDetected += DataModificationDetected;
            // A reload requested by the form rebuilds it through this viewer, so the form number
            // and state handling in ReloadForm apply.
            form.ReloadForm += (_,__) => ReloadForm();
            form.ElementIdToLoad = elementId;

            ActualForm.DisplayMode = displayMode;

            if (parameters != null)
            {
                ActualForm.Parameters = parameters;
            }

            ActualForm.PrecedentElementInfo = precedentElement;
            // The ID joins this control's ID and the form number. For example, "fv" and 2 give
            // "fv2".
            ActualForm.ID = this.ID + CurrentFormNumber;

            // The panel is always created, even without a panel definition, because later steps
            // use ActualFormActionPanel.ActionPanel.
            ActualFormActionPanel = new FormActionPanel(displayMode);

            // A top panel is added before the form so it renders above it. Otherwise it is added
            // further down, after the verificator.
            if (ActualForm.ActionPanelDefinition != null && ActualForm.ActionPanelDefinition.PanelPosition == Positions.Top)
            {
                Controls.Add(ActualFormActionPanel);
            }
            try
            {
                Controls.Add(ActualForm);
            }
            catch (UnauthorizedAccessException)
            {
                RemoveForm();
                throw;
            }

            // When the form asks to stop, rights, panel actions, the verificator and the clientId
            // mapping control are all skipped. A panel already added at the top stays in Controls.
            if (form.StopProcessing)
            {
                return;
            }

            var rightsService = ObjectBuilder.GetInstance<IFormRights>();

            // The panel is only initialized and wired to actions when a definition exists.
            if (ActualForm.ActionPanelDefinition != null)
            {
                ActualFormActionPanel.InitializeActionPanel(
                    ActualForm.ActionPanelDefinition,
                    ActualForm.Configuration,
                    ActualForm.ID,
                    rightsService.CurrentUserRights(),
                    ActualForm);

                ActualFormActionPanel.ActionPanel.ActionClicked += ActionPanelActionClicked;
            }

            _verificatorControl.Initialize(ActualForm);
            Controls.Add(_verificatorControl);

            _clientIdMappingControl.Initialize(ActualForm, ActualFormActionPanel.ActionPanel);

            // With no panel definition the uninitialized panel still goes at the bottom. A top
            // panel is not added a second time here.
            if (ActualForm.ActionPanelDefinition == null || ActualForm.ActionPanelDefinition.PanelPosition == Positions.Bottom)
            {
                Controls.Add(ActualFormActionPanel);
            }

            // The mapping control is added last, after both the form and the panel exist in
            // Controls.
            Controls.Add(_clientIdMappingControl);
        }

        private void DataModificationDetected(object sender, EventArgs e)
        {
            // The handler receives this viewer rather than the form that raised the event.
            ObjectBuilder.GetInstance<IDataModificationHandler>().HandleDataModificationEvent(this);
        }

        /// <summary>
        /// Obsługa zdarzenia po ustawieniu danych
        /// </summary>
        /// <param name="sender">Obiekt wywołujący zdarzenie</param>
        /// <param name="e">Argumenty zdarzenia</param>
        private void FormDataSettingCompleted(object sender, DataValidatedEventArgs e)
        {
            DataSettingCompleted?.Invoke(sender, e);
        }

        /// <summary>
        /// Obsługa zdarzenia po walidacji danych
        /// </summary>
        /// <param name="sender">Obiekt wywołujący zdarzenie</param>
        /// <param name="e">Argumenty zdarzenia</param>
        private void FormDataValidationCompleted(object sender, DataValidatedEventArgs e)
        {
            DataValidationCompleted?.Invoke(sender, e);
        }

        /// <summary>
        /// Obsługa błedu podczas zapisywania danych
        /// </summary>
        /// <param name="sender">Obiekt wywołujący zdarzenie</param>
        /// <param name="e">Argumenty zdarzenia</param>
        private void FormDataSavingError(object sender, DataSavingErrorEventArgs e)
        {
            DataSavingError?.Invoke(sender, e);
        }

        /// <summary>
        /// Obsługa anulowania procesu zapisywania danych
        /// </summary>
        /// <param name="sender">Obiekt wywołujący zdarzenie</param>
        /// <param name="e">Argumenty zdarzenia</param>
        private void FormDataSavingCanceled(object sender, DataSavingCanceledEventArgs e)
        {
            DataSavingCanceled?.Invoke(sender, e);
        }

        /// <summary>
        /// Obsługa zakończenia procesu wczytywania danych
        /// </summary>
        /// <param name="sender">Obiekt wywołujący zdarzenie</param>
        /// <param name="e">Argumenty zdarzenia</param>
        private void FormDataLoaded(object sender, EventArgs e)
        {
            DataLoaded?.Invoke(sender, e);
        }

        /// <summary>
        /// Obsługa procesu zapisywania formularza
        /// </summary>
        /// <param name="sender">Obiekt wywołujący zdarzenie</param>
        /// <param name="e">Argumenty zdarzenia</param>
        private void FormDataSaving(object sender, DataSavingEventArgs e)
        {
            DataSaving?.Invoke(sender, e);
        }

        /// <summary>
        /// Obsługa wykonywania mapowania w procesie zapisywania formularza
        /// </summary>
        /// <param name="sender">Obiekt wywołujący zdarzenie</param>
        /// <param name="e">Argumenty zdarzenia</param>
        private void FormDataSavingMappingExecution(object sender, DataSavingEventArgs e)
        {
            DataSavingMappingExecution?.Invoke(sender, e);
        }

        /// <summary>
        /// Zdarzenie wywoływane po zakończeniu liczenia i nastawnienia trybu czytelne/edytowalne
        /// </summary>
        private void FormReadOnlyModeCalculated(object sender, EventArgs e)
        {
            // The panel is forced to presentation mode only when the form is in edit mode but
            // computes read-only. A form already in presentation mode is left alone.
            if (ActualForm.DisplayMode == DisplayMode.EditMode)
            {
                var computedControlReadOnlyMode = ActualForm.ComputedControlReadOnlyMode;
                if (computedControlReadOnlyMode == ReadOnlyMode.ReadOnly && ActualFormActionPanel != null)
                {
                    ActualFormActionPanel.ActionPanel.Mode = DisplayMode.PresentationMode;
                }
            }

            // Subscribers run before button accessibility is refreshed, so changes they make to
            // the panel are reflected in the buttons.
            ReadOnlyModeCalculated?.Invoke(sender, e);
            ActualFormActionPanel?.ActionPanel.SetButtonsAccessibility();
        }

        /// <summary>
        /// Obsługa zakończenia procesu zapisywania danych
        /// </summary>
        /// <param name="sender">Obiekt wywołujący zdarzenie</param>
        /// <param name="e">Argumenty zdarzenia</param>
        private void RootControlDataSaved(object sender, DataSavedEventArgs e)
        {
            // Marked clean before subscribers run, so a handler that navigates away is not warned
            // about unsaved data.
            _verificatorControl.MarkClean();
            DataSaved?.Invoke(sender, e);
        }

        /// <summary>
        /// Obsługa wymóg przeładowania listy z listy zdefiniowanej w formularzu
        /// </summary>
        /// <param name="sender">Obiekt wywołujący zdarzenie</param>
        /// <param name="e">Argumenty zdarzenia</param>
        private void CustomListToDisplayNavigableClick(object sender, ActionDataEventArgs e)
        {
            OnListDynamicHandler(sender, e);
        }

        /// <summary>
        /// Obsługa  zmiany elementu właściwej, przesłanie zdarzenia engine
        /// </summary>
        /// <param name="sender">Obiekt wywołujący zdarzenie</param>
        /// <param name="e">Argumenty zdarzenia</param>
        private void RelationFieldRelationElementChanging(object sender, FieldRelationDataEventArgs e)
        {
            OnRelationElementChanging(e);
        }

        /// <summary>
        /// Obsługa usuwania elementu właściwej, przesłanie zdarzenia engine
        /// </summary>
        /// <param name="sender">Obiekt wywołujący zdarzenie</param>
        /// <param name="e">Argumenty zdarzenia</param>
        private void RelationFieldRelationElementDeleting(object sender, FieldRelationDataEventArgs e)
        {
            OnRelationElementDeleting(e);
        }

        /// <summary>
        /// Obsługa zdarzenia po usuwaniu elementu właściwej, przesłanie zdarzenia engine
        /// </summary>
        /// <param name="sender">Obiekt wywołujący zdarzenie</param>
        /// <param name="e">Argumenty zdarzenia</param>
        private void RelationFieldRelationElementDeleted(object sender, FieldRelationDataEventArgs e)
        {
            OnRelationElementDeleted(e);
        }

        /// <summary>
        /// Obsługa zdarzenia po zmianie elementu właściwej, przesłanie zdarzenia engine
        /// </summary>
        /// <param name="sender">Obiekt wywołujący zdarzenie</param>
        /// <param name="e">Argumenty zdarzenia</param>
        private void RelationFieldRelationElementChanged(object sender, FieldRelationDataEventArgs e)
        {
            OnRelationElementChanged(e);
        }

        /// <summary>
        /// Wywołanie zdarzenia akcji na panelu akcji
        /// </summary>
        /// <param name="sender">Obiekt wywołujący zdarzenie</param>
        /// <param name="e">Argumenty zdarzenia</param>
        private void ActionPanelActionClicked(object sender, ActionDataEventArgs e)
        {
            OnFormDynamicHandler(sender, e);
        }

        /// <summary>
        /// Wyszukanie danego typu kontrolki w formularzu
        /// </summary>
        /// <typeparam name="T">Typ poszukiwanej kontrolki</typeparam>
        /// <param name="control">Kontrolka</param>
        /// <returns>Znaleziona kontrolka</returns>
        public static T FindControl<T>(Control control) where T : class
        {
            // This is a depth-first search of the children only; the control passed in is never
            // matched itself. Each child is tested before its own subtree, and the first hit wins.
            // It returns null when nothing matches.
            foreach (Control childControl in control.Controls)
            {
                if (childControl is T)
                {
                    return childControl as T;
                }

                object childResult = FindControl<T>(childControl);

                if (childResult != null)
                {
                    return (T)childResult;
                }
            }

            return null;
        }

        internal void SetCurrentElementId(int p)
        {
            // StateBag.Add replaces an existing value, so repeated switches keep only the latest
            // element id.
            AddToViewState("CurrentElementId", p);
        }

        /// <summary>
        /// Metoda ustawiająca wewnętrzny stan kontrolki
        /// </summary>
        /// <param name="state">Stan do ustawienia</param>
        public override void AdjustState(FormState state)
        {
            State = state;
            // Restoring the number keeps later form IDs consistent with the ones built before the
            // state was saved.
            CurrentFormNumber = State.CurrentFormNumber;
        }

        /// <summary>
        /// Metoda zwraca wewnętrzny stan kontrolki 
        /// </summary>
        /// <returns>Wewnętrzny stan kontrolki zmiennej</returns>
        public override FormState SnapshotState()
        {
            var state = new FormState();

            foreach (WebSubListControl wrapper in _listWrappers)
            {
                // Only the first wrapper per ClientID is stored, and wrappers with no list are
                // skipped. The cast assumes the list is an ElementViewerControl over list
                // navigation data.
                if (!state.ListStates.ContainsKey(wrapper.ClientID) && wrapper.CustomListToDisplay != null)
                {
                    state.ListStates[wrapper.ClientID] = ((ElementViewerControl<ListNavigationData, ICustomListState>)wrapper.CustomListToDisplay).SnapshotState();
                }
            }

            foreach (var wrapper in _clientTabList)
            {
                // Only the first tab control per ClientID is stored.
                if (!state.TabStates.ContainsKey(wrapper.ClientID))
                {
                    state.TabStates[wrapper.ClientID] = wrapper.ActualState;
                }
            }

            state.CurrentFormNumber = CurrentFormNumber;

            return state;
        }

        /// <summary>
        ///     The Title.
        /// </summary>
        public override string Title
        {
            get
            {
                // With no form shown, the title is empty. Otherwise it is the computed name, then
                // the computed title, and finally "..." when both are empty.
                if (ActualForm == null)
                {
                    return string.Empty;
                }

                var rootName = ActualForm.ComputedFormName;

                if (!string.IsNullOrEmpty(rootName))
                {
                    return rootName;
                }

                rootName = ActualForm.ComputedTitle;

                return string.IsNullOrEmpty(rootName)
                           ? "..."
                           : rootName;
            }
        }

        /// <summary>
        ///     The AddToViewState.
        /// </summary>
        /// <param name="key">
        ///     The key.
        /// </param>
        /// <param name="value">
        ///     The value.
        /// </param>
        public void AddToViewState(string key, object value)
        {
            ViewState.Add(key, value);
        }

        /// <summary>
        ///     The GetFromViewState.
        /// </summary>
        /// <param name="key">
        ///     The key.
        /// </param>
        /// <returns>
        ///     The <see cref="object" />.
        /// </returns>
        public object GetFromViewState(string key)
        {
            return ViewState[key];
        }

        internal void ConnectListSelection(WebSubListControl listWrapper)
        {
            // CustomListToDisplay must be non-null here. The wrapper is recorded so its list state
            // is included in SnapshotState.
            listWrapper.CustomListToDisplay.NavigableClick += CustomListToDisplayNavigableClick;
            listWrapper.CustomListToDisplay.ListPreRenderStart += ElementViewerOnListPreRenderStart;
            listWrapper.CustomListToDisplay.ResetStart += ElementViewerOnResetStart;
            listWrapper.CustomListToDisplay.ResetEnd += ElementViewerOnResetEnd;

            _listWrappers.Add(listWrapper);
        }

        internal void ConnectClientTab(WebTabControl tabs)
        {
            _clientTabList.Add(tabs);
        }

        internal void ConnectFieldRelationData(WebRelationControl relationControl)
        {
            relationControl.RelationElementChanging += RelationFieldRelationElementChanging;
            relationControl.RelationElementChanged += RelationFieldRelationElementChanged;
            relationControl.RelationElementDeleting += RelationFieldRelationElementDeleting;
            relationControl.RelationElementDeleted += RelationFieldRelationElementDeleted;
        }

        /// <summary>
        /// Wywołanie zdarzenia
        /// </summary>
        /// <param name="e">Argumenty zdarzenia</param>
        private void OnRelationElementChanging(FieldRelationDataEventArgs e)
        {
            RelationElementChanging?.Invoke(this, e);
        }

        /// <summary>
        /// Wywołanie zdarzenia
        /// </summary>
        /// <param name="e">Argumenty zdarzenia</param>
        private void OnRelationElementDeleting(FieldRelationDataEventArgs e)
        {
            RelationElementDeleting?.Invoke(this, e);
        }

        /// <summary>
        /// Wywołanie zdarzenia
        /// </summary>
        /// <param name="e">Argumenty zdarzenia</param>
        private void OnRelationElementChanged(FieldRelationDataEventArgs e)
        {
            RelationElementChanged?.Invoke(this, e);
        }

        /// <summary>
        /// Wywołanie zdarzenia
        /// </summary>
        /// <param name="e">Argumenty zdarzenia</param>
        private void OnRelationElementDeleted(FieldRelationDataEventArgs e)
        {
            RelationElementDeleted?.Invoke(this, e);
        }

        /// <summary>
        /// Wywołanie zdarzenia
        /// </summary>
        /// <param name="e">Argumenty zdarzenia</param>
        private void OnFormSwitched(EventArgs e)
        {
            FormSwitched?.Invoke(this, e);
        }

        /// <summary>
        /// Wywołanie zdarzenia
        /// </summary>
        /// <param name="sender">Obiekt wywołujący zdarzenie</param>
        /// <param name="onElementChangedHandler">Argumenty zdarzenia</param>
        internal void OnFormDynamicHandler(object sender, ActionDataEventArgs onElementChangedHandler)
        {
            // The form's current values are pushed first, so action handlers see what is on
            // screen.
            ActualForm.SetActualValues();
            FormDynamicHandler.FireOnce(sender, onElementChangedHandler);
        }

        /// <summary>
        /// Wywołanie zdarzenia
        /// </summary>
        /// <param name="sender">Obiekt wywołujący zdarzenie</param>
        /// <param name="onElementChangedHandler">Argumenty zdarzenia</param>
        internal void OnListDynamicHandler(object sender, ActionDataEventArgs onElementChangedHandler)
        {
            ListDynamicHandler?.Invoke(sender, onElementChangedHandler);
        }

        /// <summary>
        /// Wywołanie zdarzenia
        /// </summary>
        /// <param name="sender">Obiekt wywołujący zdarzenie</param>
        /// <param name="actionDataEventArgs">Argumenty zdarzenia</param>
        private void ElementViewerOnListPreRenderStart(object sender, ActionDataEventArgs actionDataEventArgs)
        {
            ListPreRenderStart?.Invoke(sender, actionDataEventArgs);
        }

        /// <summary>
        /// Wywołanie zdarzenia
        /// </summary>
        /// <param name="sender">Obiekt wywołujący zdarzenie</param>
        /// <param name="actionDataEventArgs">Argumenty zdarzenia</param>
        private void ElementViewerOnResetEnd(object sender, ActionDataEventArgs actionDataEventArgs)
        {
            ListResetEnd?.Invoke(sender, actionDataEventArgs);
        }

        /// <summary>
        /// Wywołanie zdarzenia
        /// </summary>
        /// <param name="sender">Obiekt wywołujący zdarzenie</param>
        /// <param name="actionDataEventArgs">Argumenty zdarzenia</param>
        private void ElementViewerOnResetStart(object sender, ActionDataEventArgs actionDataEventArgs)
        {
            ListResetStart?.Invoke(sender, actionDataEventArgs);
        }

        public DynamicContext DynamicContext { get; }
        public IRecordSpec RecordSpec { get; }
        public ExpressionGroupRunner FillValueExpressionData(ValueExpression a_ve)
        {
            // This returns null when no form is shown.
            return this.ActualForm?.FillValueExpressionData(a_ve);
        }

        public ValueExpressionRunner FillExpressionGroupRunnerData(ValueExpression a_ve,
            ExpressionGroupRunner a_egr)
        {
            // This returns null when no form is shown.
            return this.ActualForm?.FillExpressionGroupRunnerData(a_ve, a_egr);
        }
    }
}

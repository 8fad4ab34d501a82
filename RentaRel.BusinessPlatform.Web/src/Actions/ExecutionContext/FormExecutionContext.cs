/*
 * Builds and carries the state an action needs when it is triggered from a web form control: the
 * form, the calling control, element ids and a thread context. FormExecutionContextFactory creates
 * the context from a calling control and a form. The Form setter derives FormViewer from the
 * form's parent. The data element that actions work on is resolved on every read: the calling
 * control's container element comes first, then the nearest enclosing subform with an element, and
 * the form's own element is the fallback. Service lookups, formula configuration and dynamic
 * property access all read these properties, and Dispose releases the thread context.
 */
using System;
using System.Collections.Generic;
using System.Web.UI;
using RentaRel.archITekt.Core.Data;
using RentaRel.BusinessPlatform.Common;
using RentaRel.BusinessPlatform.Common.ActionFramework;
using RentaRel.BusinessPlatform.Common.DynamicValues;
using RentaRel.BusinessPlatform.Common.Serialization;
using RentaRel.BusinessPlatform.Common.Web.ActionFramework;
using RentaRel.BusinessPlatform.Common.Web.ExecutionContext;
using RentaRel.BusinessPlatform.DataModule;
using RentaRel.BusinessPlatform.DataModule.DataAccess;
using RentaRel.BusinessPlatform.Forms.ControlDefinitions.Abstract;
using RentaRel.BusinessPlatform.Forms.ControlInterfaces;
using RentaRel.BusinessPlatform.Forms.ControlInterfaces.AdditionalInterfaces;
using RentaRel.BusinessPlatform.Forms.DataAccess;
using RentaRel.BusinessPlatform.Forms.Parameters;
using RentaRel.BusinessPlatform.Forms.Web;
using RentaRel.BusinessPlatform.Forms.Web.FormControls;
using RentaRel.BusinessPlatform.Workflow.Mappings;
using RentaRel.Framework;
using RentaRel.Framework.Formula;
using VTS2.Base.Utilities;
using VTS2.Base.Runtime;
using Lang = RentaRel.BusinessPlatform.Forms.Resources.Lang;

namespace RentaRel.BusinessPlatform.Web.Actions.ExecutionContext
{
	public class FormExecutionContext : WebExecutionContext, IDataAwareContext, IFormsMappingThreadData, IDisposable, ICtlTreeGetter
    {
	    /// <summary>
	    /// Built once for the type and shared by all instances. The indexer below looks property
	    /// names up here, so a name absent from the dictionary throws instead of yielding null.
	    /// </summary>
	    private static readonly IDictionary<string, Func<object, object>> Sm_accessors = DynamicContext.PrepareAccessors<FormExecutionContext>();

        #region Properties
        public bool WasAnyActionHandled { get; set; }

        public FormViewer FormViewer { get; private set; }

        WebMainForm _form;
        public WebMainForm Form
        {
            get => _form;
            set
            {
                _form = value;
                // Only the first non-null viewer sticks: once FormViewer is set, assigning another
                // form keeps the old viewer. It is taken from the form's Parent only when that
                // parent is a FormViewer; otherwise it stays null.
                FormViewer = FormViewer ?? _form?.Parent as FormViewer;
            }
        }

        public IFormParametersContainer FormParameters => Form;

        public WebBaseControl CallingControl { get; set; }

        public ActionDataButton Button { get; set; }

        public object FormElementId { get; set; }

        public object ElementId { get; set; }

        public archITekt.Core.Data.IDataElement CustomDataElement { get; set; }
        #endregion Properties

        #region Methods
        public override object GetService(System.Type a_srvType)
        {
            // Services resolved from the calling control, form and thread context win; the base
            // context is asked only when that lookup returns null.
            return a_srvType.GetServiceH(CallingControl, Form, ThreadContext) ??
                   base.GetService(a_srvType);
        }

        public override void FillFormulaConfiguration(FormulaConfiguration a_formulaConfiguration)
        {
            var _fillerFormTail = ObjectBuilder.GetInstance<IFormulaConfigurationFiller>();
            // Common values and the form's data element are always added. A custom element, set by
            // the three-argument factory overload, is added last.
            _fillerFormTail.FillFormulaConfigurationWithCommonValues(Form, a_formulaConfiguration);
            _fillerFormTail.FillFormulaConfigurationWithDataElement(Form, a_formulaConfiguration);

            if (CustomDataElement != null) 
                _fillerFormTail.FillFormulaConfigurationWithCustomDataElement(CustomDataElement, a_formulaConfiguration);
        }
        #endregion Methods

        protected override Func<object, object> this[string propertyName] => Sm_accessors[propertyName];

        /// <summary>
        /// Null when the form's data access is not a DataAccessProxy.
        /// </summary>
        public IDataAccess DataAccess => (Form.DataAccess as DataAccessProxy)?.Facade;

        public IDataElement DataElement => GetProperElement();

        /// <summary>
        /// Resolves DataElement again on every read, so it follows changes to CallingControl.
        /// </summary>
        public Guid DataElementStructureId => DmHelper.GetVersionId(DataElement.RecordSpec);

        private IDataElement GetProperElement()
        {
            // Order matters: the container's element wins over subform elements, and the form
            // element is the fallback when neither has one.
            if (CallingControl == null || CallingControl == Form)
                return Form.DataAccess.Element;

            if (CallingControl.ParentContainer.ParentElement != null)
                return CallingControl.ParentContainer.ParentElement;

            if (CallingControl.ParentSubForm != null)
                return GetElementFromSubForm(CallingControl.ParentSubForm);

            return Form.DataAccess.Element;
        }

        private IDataElement GetElementFromSubForm(WebSubFormControl a_subForm)
        {
            // Walks outward through nested subforms and returns the first one that has a parent
            // element.
            for (WebSubFormControl _subForm = a_subForm; _subForm != null; _subForm = (WebSubFormControl)_subForm.ParentContainer)
            {
                if (_subForm.ParentElement != null)
	                return _subForm.ParentElement;

                // Leaving here before the cast in the loop header keeps that cast from running on
                // a container that is not a subform.
                if (!(_subForm.ParentContainer is WebSubFormControl))
                    break;
            }

            return Form.DataAccess.Element;
        }

        public override string GetContextDescription()
        {
            if (CallingControl == null)
                return base.GetContextDescription();

            List<string> _ctlNames = new List<string>();

            // Collects identifiers from the calling control outward. For example, a button in a
            // panel on a form gives "btnSave -> pnlMain -> frmOrder".
            for (WebBaseControl _ctl = CallingControl; _ctl != null; _ctl = _ctl.ParentContainer)
                _ctlNames.Add(_ctl.Identifier);

            return string.Join(" -> ", _ctlNames);
        }
        #region IDataAwareContext members
            public VTS2.Base.Data.DataRecord InputRecord { get; set; }
            public VTS2.Base.Expression.ExpressionGroupRunner ExpressionRunner { get; set; }

            public VTS2.Base.Data.Map.SchemaMapInPlace.Runner SmipRunner { get; private set; }
            public VTS2.Base.Data.Map.SchemaMapInPlace.Runner SetSmipRunner(VTS2.Base.Data.Map.SchemaMapInPlace.Runner value) => SmipRunner = value;

            /// <summary>
            /// Created once per context and exposed read-only, so all callers add errors to the
            /// same collection.
            /// </summary>
            public VTS2.Base.Data.ErrorDescrs Errors { get; } = VTS2.Base.Data.ErrorDescrs.Create(null);

            /// <summary>
            /// Disposes the thread context only when it implements IDisposable; otherwise it does
            /// nothing.
            /// </summary>
            public void Dispose() => (ThreadContext as IDisposable)?.Dispose();

            /// <summary>
            /// Requires CallingControl to implement ICtlTreeGetter; otherwise the cast throws
            /// InvalidCastException.
            /// </summary>
            public VTS2.Base.Data.DataRecord GetCtlTreeData(VTS2.Base.Expression.ValueExpression a_ve) => ((ICtlTreeGetter)CallingControl).GetCtlTreeData(a_ve);
        #endregion
        
        /// <summary>
        /// One VbpThreadContext per context, passed to GetService lookups and released by Dispose.
        /// </summary>
        public VTS2.Base.Runtime.IThreadContext ThreadContext { get; } = new VbpThreadContext();
    }
    
    /// <summary>
    /// Answers INameResolver requests with the resolver from VtsNameResolverDataContext and passes
    /// every other service type to the dummy base context.
    /// </summary>
    public class VbpThreadContext : VTS2.Base.Runtime.DummyThreadContext
	    {
		    public override object GetService(System.Type a_srvType) => 
			    a_srvType == typeof(VTS2.Base.Runtime.INameResolver) ? VtsNameResolverDataContext.Get() : base.GetService(a_srvType);
	    }
    
    [RentaRel.Framework.Composition.ServiceLocation.ApplicationServiceExport]
    [RentaRel.BusinessPlatform.Core.PlatformServiceMetadata(RentaRel.BusinessPlatform.Core.PlatformElementType.Web, typeof(IFormContextFactory))]
    public class FormExecutionContextFactory : IFormContextFactory
    {
        public DynamicContext CreateFormContext(object a_callingControl, object a_form)
        {
	        // The calling control must be a WebBaseControl. Its own form's data element supplies
	        // both FormElementId and ElementId, which hold the element object itself rather than a
	        // key. NavigationControl is set only when the form's page is an IVBPNavigationPage.
	        var _callingControl = a_callingControl as WebBaseControl;
	        var _formElement = _callingControl.Form.DataAccess.Element;
	        return new FormExecutionContext()
			{
				CallingControl = _callingControl,
				CurrentPage = _callingControl.Page,
				Form = a_form as WebMainForm,
				FormElementId = _formElement,
				ElementId = _formElement,
				NavigationControl = (a_form as WebMainForm)?.Page is Common.Web.Interfaces.IVBPNavigationPage _navigationPage
					? (Common.Navigation.PageNavigation.ICBaseControl)_navigationPage.CurrentControl
					: null
			};
        }

        public DynamicContext CreateFormContext(object callingControl, object formElement, object dataElement)
        {
	        // Same context as the two-argument overload plus a custom data element, which
	        // FillFormulaConfiguration then adds. The data element must be an IDataElement or the
	        // cast throws.
	        var _context = (FormExecutionContext)CreateFormContext(callingControl, formElement);
	        _context.CustomDataElement = (IDataElement)dataElement;
            return _context;
        }
    }
}

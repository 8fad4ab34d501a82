/*
 * A web form combo box bound to a data field, whose options come from a list definition. In
 * synchronous mode, OnPreRender calls GetOptions, which runs the list query and turns each row
 * into a key/text pair through GetSingleOption. Those pairs go into view state and come back on
 * postback as m_previousOptions, and Save writes the posted value only when it matches one of
 * them. In asynchronous mode the Kendo data source fetches rows from AsyncList.aspx, using query
 * parameters built by GetListParams, and Save loads the options itself. FieldCurrentValue turns
 * the selected string back into the bound field's CLR type or loads a dictionary element.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Reflection;
using System.Web;
using System.Web.UI.WebControls;
using Newtonsoft.Json.Linq;
using RentaRel.archITekt.Core.Data;
using RentaRel.archITekt.Core.Data.SchemaRT;
using RentaRel.BusinessPlatform.Application.Contracts.Rights;
using RentaRel.BusinessPlatform.Common;
using RentaRel.BusinessPlatform.Common.ActionFramework;
using RentaRel.BusinessPlatform.Common.Attributes;
using RentaRel.BusinessPlatform.Common.DynamicValues;
using RentaRel.BusinessPlatform.Common.DynamicValues.Csharp;
using RentaRel.BusinessPlatform.Common.Enums;
using RentaRel.BusinessPlatform.Common.Misc;
using RentaRel.BusinessPlatform.Common.Navigation.Classes;
using RentaRel.BusinessPlatform.Common.Navigation.Parameters;
using RentaRel.BusinessPlatform.Common.Rights;
using RentaRel.BusinessPlatform.Common.Web;
using RentaRel.BusinessPlatform.Common.Web.Controls;
using RentaRel.BusinessPlatform.Common.Web.Controls.WebControls.KendoWrappers;
using RentaRel.BusinessPlatform.DataModule.DataAccess.Impl;
using RentaRel.BusinessPlatform.Forms.Attributes;
using RentaRel.BusinessPlatform.Forms.ControlDefinitions;
using RentaRel.BusinessPlatform.Forms.ControlDefinitions.Abstract;
using RentaRel.BusinessPlatform.Forms.ControlInterfaces;
using RentaRel.BusinessPlatform.Forms.ControlInterfaces.AdditionalInterfaces;
using RentaRel.BusinessPlatform.Forms.Exceptions;
using RentaRel.BusinessPlatform.Forms.FieldHandler;
using RentaRel.BusinessPlatform.Forms.FieldHandler.Abstract;
using RentaRel.BusinessPlatform.Forms.Properties;
using RentaRel.BusinessPlatform.Forms.Utility;
using RentaRel.BusinessPlatform.Forms.Validation.Validations;
using RentaRel.BusinessPlatform.Forms.Web.Utility;
using RentaRel.BusinessPlatform.Forms.Web.Validation;
using RentaRel.BusinessPlatform.Guts.CustomEventsFramework;
using RentaRel.BusinessPlatform.Guts.ModularFilter;
using RentaRel.BusinessPlatform.Guts.ModularFilter.Interfaces;
using RentaRel.BusinessPlatform.Guts.SearchFramework;
using RentaRel.BusinessPlatform.Guts.SearchFramework.Interfaces;
using RentaRel.BusinessPlatform.Guts.SearchFramework.Results;
using RentaRel.BusinessPlatform.Lists;
using RentaRel.BusinessPlatform.Lists.ControlDefinition;
using ListDefinition = RentaRel.BusinessPlatform.Lists.ControlDefinition.ListDefinition;
using RentaRel.Framework.Formula;
using RentaRel.VersionServer;
using VTS2.Base.Expression;
using DataRecord = VTS2.Base.Data.DataRecord;
using RentaRel.BusinessPlatform.DictionaryProvider;
using DictionaryProvider = RentaRel.BusinessPlatform.Lists.DictionaryProvider;
using RentaRel.BusinessPlatform.Forms.Web.Interfaces;

namespace RentaRel.BusinessPlatform.Forms.Web.FormControls
{
	[ControlDefinition(typeof(CustomComboBoxDefinition))]
	public class WebListComboBox : DataBoundControl<KendoStringComboBoxControl>, IListComboBox, IStyleProvider
	{
		/// <summary>
		/// Filled through the out parameter of ExecuteListQuery in GetOptions and read by
		/// GetSingleOption for the primary key column, so GetSingleOption depends on GetOptions
		/// having set it first.
		/// </summary>
		private ListDefinition m_listDefinition;

		/// <summary>
		/// Options built during this request by GetOptions; it stays null when GetOptions did not
		/// run, as in asynchronous rendering.
		/// </summary>
		private List<KeyValuePair<string, string>> m_options;

		/// <summary>
		/// Options rendered on the previous request, restored by LoadViewState; Save checks the
		/// posted value against these keys.
		/// </summary>
		private List<KeyValuePair<string, string>> m_previousOptions;

		/// <summary>
		/// Cache for the ParentId getter; once set it is never recomputed.
		/// </summary>
		private object m_parentId;

		/// <summary>
		/// Row values for list expression groups, rebuilt for each row in GetSingleOption and read
		/// by FillExpressionGroupRunnerData while that row's ItemValueDv and ItemText are
		/// evaluated; reset to null when groups are not used so no earlier row's data is reloaded.
		/// </summary>
		private DataRecord m_rowDataRec;

		public new CustomComboBoxDefinition Definition
		{
			get
			{
				return (CustomComboBoxDefinition)base.Definition;
			}
		}

		/// <summary>
		/// When null, GetOptions passes null list parameters and its callback leaves the
		/// ListDefinition and ListParameters configuration entries unset.
		/// </summary>
		public Parameters Parameters { get; set; }

		public bool SearchEnabled { get; set; }
		public DynamicValue<bool> AdditionalLackData { get; set; }
		public DynamicValue<string> AdditionalText { get; set; }
		public DynamicHandler OnElementChangedHandler { get; set; }

		public DynamicValue<VersionId> ListId { get; set; }

		public DynamicValue<String> ItemText { get; set; }

		/// <summary>
		/// Key source for rows when Definition.UseNewDataStructures is false; ItemValueDv is used
		/// otherwise.
		/// </summary>
		public INode ItemValue { get; set; }
		
		public DynamicValue<Object> ItemValueDv { get; set; }

		public List<AdditionalFieldValidator> AddValidations { get; set; }
		public int TabOrder { get; set; }
		public DynamicValue<int> ParentElementId { get; set; }
		public bool AutoWidth { get; set; }

		public bool IsAsynchronous { get; set; }

		public string DataTextField { get; set; }

		public string DataValueField { get; set; }

		/// <summary>
		/// A single assignment that ties OnElementChangedHandler to this control.
		/// </summary>
		public override HandlerControlAssignment[] HandlerControlAssignments
		{
			get
			{
				return new[]
				{
					new HandlerControlAssignment(OnElementChangedHandler, this, null)
				};
			}
		}

		/// <summary>
		/// Copies the definition's settings onto the control. ItemValueDv is cast with as, so a
		/// dynamic value that is not an ExpressionValue becomes null, and rows then get null keys
		/// under the new data structures. Custom events are appended only when the definition has
		/// any.
		/// </summary>
		public WebListComboBox(CustomComboBoxDefinition a_boDataBoundControl)
			: base(a_boDataBoundControl)
		{
			AddValidations = a_boDataBoundControl.AddValidations;
			ListId = a_boDataBoundControl.ListId;
			ItemText = a_boDataBoundControl.ItemText;
			ItemValue = a_boDataBoundControl.ItemValue;
			ItemValueDv = a_boDataBoundControl.ItemValueDv as ExpressionValue<Object>;
			OnElementChangedHandler = a_boDataBoundControl.OnElementChangedHandler;
			AdditionalLackData = a_boDataBoundControl.AdditionalLackData;
			AdditionalText = a_boDataBoundControl.AdditionalText;
			TabOrder = a_boDataBoundControl.TabOrder;
			SearchEnabled = a_boDataBoundControl.SearchEnabled;
			if (a_boDataBoundControl.CustomEvents != null)
				CustomEvents.AddRange(a_boDataBoundControl.CustomEvents);
			ParentElementId = a_boDataBoundControl.ParentElementId;
			AutoWidth = a_boDataBoundControl.AutoWidth;
			IsAsynchronous = a_boDataBoundControl.IsAsynchronous;
			DataTextField = a_boDataBoundControl.DataTextField;
			DataValueField = a_boDataBoundControl.DataValueField;
			this.Parameters = a_boDataBoundControl.Parameters;
		}


		/// <summary>
		/// Every client postback event goes to OnElementChangedHandler.
		/// </summary>
		protected override void RaisePostBackEvent(ClientSideEvents a_event)
		{
			RaiseEvent(OnElementChangedHandler, a_event);
		}

		/// <summary>
		/// The inner Kendo control's id; GetListParams also sends it as ControlId with asynchronous
		/// list requests.
		/// </summary>
		public override string ValidClientId
		{
			get
			{
				return InnerCtl.ClientID;
			}
		}

		protected override void InitializeInnerControl()
		{
			InnerCtl.EnableSearch = SearchEnabled;
			InnerCtl.Width = new Unit(100, UnitType.Percentage);
			CssClass = "CSS_DDNP";
			InnerCtl.AutoWidth = AutoWidth;
		}

		/// <summary>
		/// Resolves the list id, throwing ArgumentNullException when there is none. PageSize is
		/// Int32.MaxValue so page 1 holds every row. Each ListParameters property marked with
		/// AutoMapControlArgumentsAttribute is mapped by that attribute to a query key and value;
		/// two properties mapping to the same key would make Dictionary.Add throw
		/// ArgumentException.
		/// </summary>
		private Dictionary<string, object> GetListParams()
		{
			VersionId listId = DynamicValue.GetValueOrDefault(ListId, this);
			if (listId == null)
			{
				throw new ArgumentNullException("listId");
			}

			var listParameters = new ListParameters();
			listParameters.ListId = listId.Id;
			listParameters.ControlId = ValidClientId;
			listParameters.Page = 1;
			listParameters.PageSize = Int32.MaxValue; // We need all options for KendoUI DDLB. We should make it screen based in the future.

			var properties = listParameters.GetType().GetProperties().Where(p => p.CustomAttributes.Any(a => a.AttributeType == typeof(AutoMapControlArgumentsAttribute)));
			var queryParams = new Dictionary<string, object>();
			foreach (var property in properties)
			{
				var pair = ((AutoMapControlArgumentsAttribute)property.GetCustomAttribute(typeof(AutoMapControlArgumentsAttribute)))
					.MapArgument(property.GetValue(listParameters, null));
				queryParams.Add(pair.Key, pair.Value);
			}

			return queryParams;
		}

		protected override void OnPreRender(EventArgs a_e)
		{
			if (IsAsynchronous)
			{
				// simpleRows=1 is added on top of the mapped list parameters for the asynchronous
				// request.
				var queryParams = GetListParams();
				queryParams.Add("simpleRows", 1);
				var paramString = JsonHelper.ToJson(queryParams);
				// JRaw embeds a JavaScript function that returns the serialized parameters as an
				// object literal, so Kendo sends them with every read; caching is off and
				// filtering is done on the server.
				InnerCtl.DataSource = new { serverFiltering = true, transport = new { read = new { dataType = "json", url = Page.ResolveClientUrl("~/Pages/AsyncList.aspx"), cache = false, data = new JRaw($@"function(data) {{ return {paramString}}}") } } };

				InnerCtl.DataTextField = DataTextField;
				InnerCtl.DataValueField = DataValueField;
			}
			else
			{
				// Synchronous mode renders every option up front, giving each its text and its
				// key.
				foreach (var pair in GetOptions())
				{
					InnerCtl.AddOption(pair.Value, pair.Key);
				}
			}

			base.OnPreRender(a_e);
			// The tooltip is set here and again in Page_PreRenderComplete.
			if (!DynamicValue.IsNullOrEmptyOrDefault(Description))
				InnerCtl.ToolTip = Description.GetValue(this);
		}
		/// <summary>
		/// Adds the client change postback, the tooltip and the blank entry text once the page has
		/// finished pre-rendering.
		/// </summary>
		public override void Page_PreRenderComplete(object a_sender, EventArgs a_e)
		{
			base.Page_PreRenderComplete(a_sender, a_e);

			// An EmptyDynamicHandler counts as no handler, so no postback script is added for it.
			if (OnElementChangedHandler != null && !(OnElementChangedHandler is EmptyDynamicHandler))
			{
				InnerCtl.AddDoPostBackEvent(ClientSideEvents.Change, OnElementChangedHandler as ActionDynamicHandler);
			}
			if (!DynamicValue.IsNullOrEmptyOrDefault(Description))
				InnerCtl.ToolTip = Description.GetValue(this);

			// The blank entry text is HTML-encoded, and it is set only when AdditionalLackData
			// evaluates to true.
			if (DynamicValue.GetValueOrDefault(AdditionalLackData, this, false))
			{
				InnerCtl.SetBlankValueText(Page.Server.HtmlEncode(DynamicValue.GetValueOrDefault(AdditionalText, this, String.Empty)));
			}

		}

		private List<KeyValuePair<string, string>> GetOptions()
		{
			// The parameters are computed once and used both by the query and by the configuration
			// callback.
			var listParams = Parameters?.CalculateParams(this, true);
			var dataTable = ListDefinitionExtensions.ExecuteListQuery(ListId.GetValue(this), out m_listDefinition, this, Form,
				(fc, ld) =>
				{
					if (Parameters == null)
						return;
					fc.Configuration.SetData("ListDefinition", ld);
					fc.Configuration.SetData("ListParameters", new InputParameters(listParams));
				}, listParams);

			// The rows are mapped in table order, and the result replaces any earlier m_options.
			m_options = dataTable.Rows.Cast<DataRow>().Select(row => GetSingleOption(row))
			.ToList();

			return m_options;
		}

		protected override void DisplayValue(object a_oValue)
		{
			// A null value leaves the current selection as it is.
			if (a_oValue != null) 
				InnerCtl.SelectedValue = ConvertValueToString(a_oValue);
		}

		protected internal override object FieldCurrentValue
		{
			get
			{
				// An empty selection means no value.
				if (String.IsNullOrEmpty(InnerCtl.SelectedValue))
				{
					return null;
				}
				var boundSchemaObject = ((DataBoundControlDefinition)Definition).BoundSchemaObject;
				var spec = boundSchemaObject as IRecordSpec;
				// This is true when the bound object is not an IRecordSpec, when IsDictionary is
				// false, or when it is null. Then the string is converted to the field type, so
				// "5" becomes 5 for an int field.
				if (!spec?.IsDictionary ?? true) // IsDictionary could be null for some reason
				{
					return Convert.ChangeType(InnerCtl.SelectedValue, ((IFieldSpec)boundSchemaObject).Type.ClrType);
				}
				// For dictionary fields the key must parse as a Guid; any other string makes the
				// Guid constructor throw FormatException.
				return DictionaryHelper.LoadDictionaryElement(new Guid(InnerCtl.SelectedValue));
			}
		}

		protected override void RegisterCustomEvents()
		{
			CustomEventsUtility.RegisterCustomEvents(InnerCtl, CustomEvents);
		}

		public override void InnerAddCustomAttributes(string a_key, string a_value)
		{
			InnerCtl.Attributes.Add(a_key, a_value);
		}

		public void SetStyle(string a_style)
		{
			Utils.SetCssClass(InnerCtl, a_style);
		}

		public void SetStateDependentStyle(ControlState a_state)
		{
			// READONLY_ICONRRECT adds both classes; any other state adds none.
			switch (a_state)
			{
				case ControlState.READONLY:
					InnerCtl.AddClass("k-state-disabled");
					break;

				case ControlState.INCORRECT:
					InnerCtl.AddClass("k-invalid");
					break;

				case ControlState.READONLY_ICONRRECT:
					InnerCtl.AddClass("k-invalid", "k-state-disabled");
					break;
			}
		}

		protected internal override void Save()
		{
			// A null selection skips saving and leaves the text as it is.
			if (InnerCtl.SelectedValue != null)
			{
				String value = HttpUtility.HtmlDecode(InnerCtl.SelectedValue);
				// Options from view state come first. If there are none, the asynchronous path
				// reloads them, since it never rendered them, but only while the control is
				// enabled.
				var previousOptions = m_previousOptions ?? (IsAsynchronous && InnerCtl.Enabled ? GetOptions() : null);
				// Writing happens only when the control is enabled, there is at least one option,
				// and the HTML-decoded posted value equals an option key.
				if (previousOptions != null && InnerCtl.Enabled && previousOptions.Any() && previousOptions.Exists(pair => pair.Key == value))
				{
					base.Save();
					return;
				}
				// Any other outcome, including a disabled control, clears the text and skips
				// base.Save, so the bound field is not written.
				InnerCtl.Text = null;
			}
		}

		protected override void SetControlVisibility()
		{
			FormControlUtility.SetControlVisibility(ControlHidingMode, this, InnerCtl);
		}

		protected internal override Boolean ValidateControl(ControlValidationCtx a_controlValidationCtx)
		{
			// The lambda tells TryValidateControl whether Value is null.
			return this.TryValidateControl(a_controlValidationCtx,
				() => Value == null);
		}

		public override List<String> GetTabOrderSortedControlIds()
		{
			return new List<String>
			{
				InnerCtl.ClientID
			};
		}

		protected override void SetControlsReadOnly()
		{
			// A disabled inner control also makes Save clear the text instead of saving.
			InnerCtl.Enabled = false;
		}

		/// <summary>
		/// Turns a stored value into the option key format. Dictionary elements map to their
		/// dictionary id and other data elements to their Id. Decimals are formatted without
		/// trailing zeros, so 5.00m becomes "5" and 2.25m stays "2.25", which lets them match keys
		/// produced from list rows.
		/// </summary>
		private static string ConvertValueToString(object value)
		{
			var dataElement = value as IDataElement;
			if (dataElement != null)
			{
				return dataElement.RecordSpec.IsDictionary ? dataElement.GetDictionaryId().ToString() : dataElement.Id.ToString();
			}

			if (value is decimal)
			{
				decimal numericValue = (decimal) value;
				return numericValue.ToString("0.############################");
			}

			// Null returns null; GetSingleOption can pass null here when no key value is produced.
			return value?.ToString();
		}

		/// <summary>
		/// Builds one option from a list row. It puts ListDefinition, SelectedId (the primary key
		/// value as text) and SelectedRow into Configuration, so the item expressions evaluated
		/// below can read the current row.
		/// </summary>
		protected virtual KeyValuePair<string, string> GetSingleOption(DataRow a_row)
		{
			string listPk = m_listDefinition.DataLoaderDefinition.LoaderInstance.PrimaryKey;

			string selectedId = a_row[listPk].ToString();
			Configuration.SetData("ListDefinition", m_listDefinition);
			Configuration.SetData("SelectedId", selectedId);
			Configuration.SetData("SelectedRow", a_row);
			if (Definition.ListExpressionGroupRegistration?.IsUsed == true && ListId != null && !ListId.IsNullOrEmpty())
			{
				// The expression tree can't be filled with the data yet, as the Solution must do a recursive
				// pass through the expressions (especially when the List Column Expression groups are involved)
				// to gather what's needed from the List Columns' expressions to expand the tree. But at that 
				// point, we need to evaluate the expression to calculate the list. This can lead to some expression not 
				// being properly initialized. The hack is to store the Row DataRecord to check it later when the tree is actually ready.
				var tree = ListColumnTreeCache.Instance.GetTree(ListId.GetValue(this));
				// A new record for every row, built from the list column tree's schema.
				m_rowDataRec = new DataRecord(tree.SchemaGetter());
				var usedDataPaths = new List<String>();
				var selectListExpression = ItemValueDv as ExpressionValue<Object>;
				if (selectListExpression != null)
				{
					var referencedSelectValueVariables = selectListExpression.GetReferencedPaths("List") ?? new HashSet<string>();
					// Paths in the "List" context lose their leading backslashes, so "\Name" is
					// read from the row as a_row["Name"]; a path that is not a table column makes
					// the DataRow indexer throw ArgumentException.
					usedDataPaths.AddRange(referencedSelectValueVariables.Select(x => x.TrimStart('\\')).ToList());
				}
				var textListExpression = ItemText as ExpressionValue<string>;
				if (textListExpression != null)
				{
					var referencedSelectTextVariables = textListExpression.GetReferencedPaths("List") ?? new HashSet<string>();
					usedDataPaths.AddRange(referencedSelectTextVariables.Select(x => x.TrimStart('\\')));
				}
				// The value and text expressions can refer to the same column, and each column
				// should be copied only once.
				usedDataPaths = usedDataPaths.Distinct().ToList();
				foreach (var variableReference in usedDataPaths)
				{
					m_rowDataRec[variableReference] = a_row[variableReference];
				}
			}
			else
			{
				m_rowDataRec = null;
			}
			// The key comes from ItemValueDv under the new data structures and from ItemValue
			// otherwise; ConvertValueToString then formats it so it matches DisplayValue's format.
			string id = ConvertValueToString(Definition.UseNewDataStructures ? ItemValueDv?.GetValue(this) : ItemValue.CalculateValue(Configuration).Value);
			
			// Only the text is HTML-encoded; keys stay raw, and Save HTML-decodes the posted value
			// before comparing.
			string text = HttpUtility.HtmlEncode(ItemText.GetValue(this));
			return new KeyValuePair<string, string>(id, text);
		}

		/// <summary>
		/// Persists the options rendered this request so the next postback can validate the posted
		/// value against them. In asynchronous mode GetOptions does not run at render, so null is
		/// stored and Save loads the options itself.
		/// </summary>
		protected override object SaveViewState()
		{
			return new object[]
			{
				base.SaveViewState(),
				m_options
			};
		}

		protected override void LoadViewState(object a_savedState)
		{
			// Expects the two-element array written by SaveViewState: base state first, then the
			// options list or null.
			var arrayList = (object[])a_savedState;
			base.LoadViewState(arrayList[0]);
			m_previousOptions = arrayList[1] == null ? null : (List<KeyValuePair<string, string>>)arrayList[1];
		}

		public object ParentId
		{
			get
			{
				// Computed on first read and cached as a string. The order is ParentElementId's
				// value, then the container's ParentElementID when it is above 0, then the form
				// element's Id; the setter discards assignments.
				return m_parentId ?? (m_parentId = !DynamicValue.IsNullOrEmptyOrDefault(ParentElementId) ? ParentElementId.GetValue(this).ToString() : (ParentContainer.ParentElementID > 0 ? ParentContainer.ParentElementID : Form.DataAccess.Element.Id).ToString());
			}
			set { }
		}

		public Object ParentVersionId
		{
			// Always 0, and assignments are discarded.
			get { return 0; }
			set { }
		}

		public override ValueExpressionRunner FillExpressionGroupRunnerData(ValueExpression a_ve, ExpressionGroupRunner a_egr)
		{
			var retValue = base.FillExpressionGroupRunnerData(a_ve, a_egr);
			// Reloads the tree data only for expressions that use the "List" context, and only
			// while GetSingleOption has a row record in place.
			if (a_ve.DataContextNames.Contains("List") && Definition.ListExpressionGroupRegistration != null && m_rowDataRec != null)
			{
				retValue.ReloadTreeData(Definition.ListExpressionGroupRegistration, m_rowDataRec);
			}
			return retValue;
		}

		protected override DataRecord GetCtlTreeRecord(HashSet<string> a_referencedPaths)
		{
			var dr = base.GetCtlTreeRecord(a_referencedPaths);
			// Each value is wrapped in a function, so none is evaluated until FillCtlTree invokes
			// it for the referenced paths.
			var map = new Dictionary<string, Func<object>>();
			map.Add("SearchEnabled", () => SearchEnabled);
			map.Add("AdditionalLackData", () => AdditionalLackData?.GetValue(this));
			map.Add("AdditionalText", () => AdditionalText?.GetValue(this));
			map.Add("ListId", () => ListId?.GetValue(this)?.Id);
			map.Add("ItemText", () => ItemText?.GetValue(this));
			map.Add("TabOrder", () => TabOrder);
			FillCtlTree(dr, a_referencedPaths, map);
			return dr;
		}
	}
}

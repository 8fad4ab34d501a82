/*
 * Shows the rows of a configured list as events in a Kendo scheduler and passes user actions on
 * those events back to the form's dynamic handlers. When the control collection is built, it runs
 * the list query and turns each row into a scheduler item by evaluating the start, end, title and
 * color values against that row. It then numbers the colors as scheduler resources and sets the
 * views, work hours and editing flags. At load the control signs up for postbacks aimed at its
 * client id; the JSON postback argument fills the current event id and dates before the matching
 * handler runs. Before rendering, an optional base64 "schedulers" query parameter can restore the
 * date, work hours and selected view, and the overrides at the end expose the current event and
 * row data to expressions.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Data;
using System.Dynamic;
using System.Linq;
using System.Text;
using System.Web;
using System.Web.UI;
using Newtonsoft.Json;
using RentaRel.BusinessPlatform.Common.ActionFramework;
using RentaRel.BusinessPlatform.Common.Controls.WebControls.KendoWrappers;
using RentaRel.BusinessPlatform.Common.DynamicValues;
using RentaRel.BusinessPlatform.Common.Navigation;
using RentaRel.BusinessPlatform.Common.Web;
using RentaRel.BusinessPlatform.Common.Web.ActionFramework;
using RentaRel.BusinessPlatform.Common.Web.Breadcrumbs;
using RentaRel.BusinessPlatform.Common.Web.Controls.WebControls.KendoWrappers;
using RentaRel.BusinessPlatform.Forms.ActionData;
using RentaRel.BusinessPlatform.Forms.Attributes;
using RentaRel.BusinessPlatform.Forms.ControlDefinitions;
using RentaRel.BusinessPlatform.Forms.Web.Resources.Lang;
using RentaRel.BusinessPlatform.Guts.ModularFilter.Interfaces;
using RentaRel.BusinessPlatform.Lists;
using RentaRel.BusinessPlatform.Lists.ControlDefinition;
using ListDefinition = RentaRel.BusinessPlatform.Lists.ControlDefinition.ListDefinition;
using RentaRel.Framework.Environment;
using RentaRel.VersionServer;
using VTS2.Base.Expression;

namespace RentaRel.BusinessPlatform.Forms.Web.FormControls
{
	[ControlDefinition(typeof(SchedulerControlDefinition))]
	public class WebSchedulerControl : WebBaseControl, IFilterParent, IPostBackEventHandler
	{
		/// <summary>
		/// Filled by ExecuteListQuery in GetDynamicSource and read by GetItem for the primary key
		/// column, so GetItem depends on the query having run first.
		/// </summary>
		private ListDefinition _listDefinition;
		private object m_parentId;
		/// <summary>
		/// Holds the referenced column values of the row GetItem is converting, for
		/// FillExpressionGroupRunnerData; null when list expression group registration is not used.
		/// </summary>
		private VTS2.Base.Data.DataRecord rowDataRec;

		/// <summary>
		/// Action codes read from the "action" field of the postback JSON; Unknown is an alias of
		/// Open, so the switch treats it as opening the event.
		/// </summary>
		public enum OperationKind 
		{
			Open = 1,
			Delete = 2,
			Create = 3,
			Move = 4,
			Resize = 5,

			Unknown = Open
		}

		protected KendoSchedulerControl SchedulerControl { get; private set; }
		public new SchedulerControlDefinition Definition
		{
			get
			{
				return (SchedulerControlDefinition) base.Definition;
			}
		}

		public object ParentId
		{
			get
			{
				// The first read caches the id as a string: the parent container's element id when
				// it is positive, otherwise the form's element id. For example, ParentElementID 0
				// with element id 42 gives "42". The setter discards its value.
				return m_parentId ?? (m_parentId = ParentContainer.ParentElementID > 0 ? ParentContainer.ParentElementID : Form.DataAccess.Element.Id).ToString();
			}
			set { }
		}

		public object ParentVersionId
		{
			// Always 0; the setter discards its value.
			get { return 0; }
			set { }
		}

		public override string ValidClientId
		{
			get { return SchedulerControl.ValidClientId; }
		}

		/// <summary>
		/// Set from the postback in RaisePostBackEvent and published to expressions through
		/// GetCtlTreeRecord.
		/// </summary>
		public long CurrentEventId { get; set; }

		public DateTime? CurrentEventStartDate { get; set; }

		public DateTime? CurrentEventEndDate { get; set; }

		public DynamicValue<DateTime> StartDateValue { get; set; }
		public DynamicValue<DateTime> EndDateValue { get; set; }
		public DynamicValue<string> TitleValue { get; set; }
		public DynamicValue<string> EventColor { get; set; }
		public DynamicValue<VersionId> ListId { get; set; }
		public string SchedulerHeight { get; set; }
		public DynamicValue<bool> ShowPDFExport { get; set; }
		public DynamicValue<bool> ShowWorkHours { get; set; }
		public DynamicValue<DateTime> WorkDayStart { get; set; }
		public DynamicValue<DateTime> WorkDayEnd { get; set; }
		public DynamicHandler OnEventEditHandler { get; set; }
		public DynamicHandler OnEventDeleteHandler { get; set; }
		public DynamicHandler OnEventCreateHandler { get; set; }
		public DynamicHandler OnEventMoveHandler { get; set; }
		public DynamicHandler OnEventResizeHandler { get; set; }

		public WebSchedulerControl(SchedulerControlDefinition definition)
			: base(definition)
		{
			StartDateValue = definition.StartDateValue;
			EndDateValue = definition.EndDateValue;
			TitleValue = definition.TitleValue;
			EventColor = definition.EventColor;
			ListId = definition.ListId;
			SchedulerHeight = definition.SchedulerHeight;
			ShowPDFExport = definition.ShowPDFExport;
			ShowWorkHours = definition.ShowWorkHours;
			WorkDayEnd = definition.WorkDayEnd;
			WorkDayStart = definition.WorkDayStart;
			OnEventEditHandler = definition.OnEventEdit;
			OnEventDeleteHandler = definition.OnEventDelete;
			OnEventCreateHandler = definition.OnEventCreate;
			OnEventMoveHandler = definition.OnEventMove;
			OnEventResizeHandler = definition.OnEventResize;
			IsReadOnly = definition.IsReadOnly;

			// SetControlsReadOnly uses SchedulerControl, which exists only after
			// FillControlCollection has run.
			SetReadOnly += SetControlsReadOnly;

			// Marks requests from mobile browsers with a data attribute on the control's markup.
			if (HttpContext.Current.Request.Browser.IsMobileDevice)
			{
				Attributes.Data("mobile-touch", "true");
			}

			Breadcrumbs.AddPending(this);
		}

		protected override void FillControlCollection()
		{
			// The items are built before the resources because GetResourcesIfNeed replaces each
			// item's EventColor with a resource number.
			var schedulerSource = GetDynamicSource();

			SchedulerControl = new KendoSchedulerControl();
			SchedulerControl.Options.Resources = GetResourcesIfNeed(schedulerSource);
			SchedulerControl.Options.DataSource = schedulerSource;
			SchedulerControl.Options.Height = SchedulerHeight;
			if (ShowPDFExport.GetValue(this))
				SchedulerControl.Options.Toolbar = new[] {"pdf"};

			SchedulerControl.Options.Views = GetSchedulerViewOption();
            
			SchedulerControl.Options.ShowWorkHours = ShowWorkHours.GetValue(this);
			SchedulerControl.Options.WorkDayEnd = WorkDayEnd.GetValue(this);
			SchedulerControl.Options.WorkDayStart = WorkDayStart.GetValue(this);

			// The client enables each edit operation only when its handler is not an
			// EmptyDynamicHandler.
			SchedulerControl.Options.Editable = new 
			{
				destroy = OnEventDeleteHandler is not EmptyDynamicHandler,
				create = OnEventCreateHandler is not EmptyDynamicHandler,
				move = OnEventMoveHandler is not EmptyDynamicHandler,
				resize = OnEventResizeHandler is not EmptyDynamicHandler,
				update = OnEventEditHandler is not EmptyDynamicHandler,
			};

			// Each flag is true only when the handler is an ActionDynamicHandler whose action
			// navigates to a form with the NoOpen open type; any other handler gives false.
			SchedulerControl.Options.EventWPReloadType = new
			{
				deleteEventDialog = (OnEventDeleteHandler as ActionDynamicHandler)?.ActionData is NavigateToFormActionData{FormOpenType:FormOpenType.NoOpen},
				createEventDialog = (OnEventCreateHandler as ActionDynamicHandler)?.ActionData is NavigateToFormActionData { FormOpenType: FormOpenType.NoOpen },
				moveEventDialog = (OnEventMoveHandler as ActionDynamicHandler)?.ActionData is NavigateToFormActionData { FormOpenType: FormOpenType.NoOpen },
				resizeEventDialog = (OnEventResizeHandler as ActionDynamicHandler)?.ActionData is NavigateToFormActionData { FormOpenType: FormOpenType.NoOpen },
				updateEventDialog = (OnEventEditHandler as ActionDynamicHandler)?.ActionData is NavigateToFormActionData { FormOpenType: FormOpenType.NoOpen }
			};

			Controls.Add(SchedulerControl);
		}

		protected override void OnLoad(EventArgs e)
		{
			base.OnLoad(e);

			// The argument is saved here because RaisePostBackEvent reads this field and ignores
			// its own parameter.
			postEventArgumentID = Page.Request["__EVENTARGUMENT"];

			// Only a postback whose event target equals this control's client id reaches
			// RaisePostBackEvent.
			if(ValidClientId == Page.Request["__EVENTTARGET"])
				Page.RegisterRequiresRaiseEvent(this);
		}

		private string postEventArgumentID;

		protected override void Render(HtmlTextWriter writer)
		{
			// Query parameters are applied at render time, so they override the options set in
			// FillControlCollection.
			ReadQueryParams();

			base.Render(writer);
		}

		public void RaisePostBackEvent(string eventArgument)
		{
			// This object only supplies the JSON shape and default values. For example,
			// {"action":4,"id":17} gives Move with event id 17.
			var preDefined = new { action = OperationKind.Unknown, id = -1, startDate = DateTime.MinValue, endDate = DateTime.MinValue };

			var context = JsonConvert.DeserializeAnonymousType(postEventArgumentID, preDefined);
			CurrentEventId = context.id;

			// MinValue means no date was sent; in that case the current date property keeps its
			// previous value.
			if (context.startDate != DateTime.MinValue)
				CurrentEventStartDate = DateTimeApp.ToLocalTimeApp(context.startDate);

			if (context.endDate != DateTime.MinValue)
				CurrentEventEndDate = DateTimeApp.ToLocalTimeApp(context.endDate);

			// Each case hands its handler to the form container; action values outside 1 to 5 do
			// nothing.
			switch (context.action)
			{
				case OperationKind.Open:
					Form.FormContainer.OnFormDynamicHandler(this, new ActionDataEventArgs() { CallingControl = this, Handler = OnEventEditHandler });
					break;

				case OperationKind.Delete:
					Form.FormContainer.OnFormDynamicHandler(this, new ActionDataEventArgs() { CallingControl = this, Handler = OnEventDeleteHandler });
					break;

				case OperationKind.Create:
					Form.FormContainer.OnFormDynamicHandler(this, new ActionDataEventArgs() { CallingControl = this, Handler = OnEventCreateHandler });
					break;

				case OperationKind.Move:
					Form.FormContainer.OnFormDynamicHandler(this, new ActionDataEventArgs() { CallingControl = this, Handler = OnEventMoveHandler });
					break;

				case OperationKind.Resize:
					Form.FormContainer.OnFormDynamicHandler(this, new ActionDataEventArgs() { CallingControl = this, Handler = OnEventResizeHandler });
					break;
			}
		}

        #region SchedulerDefaultView

        /// <summary>
        /// Only views whose button the definition enables go into the result, but selection flags
        /// are set on all three view objects.
        /// </summary>
        private object[] GetSchedulerViewOption(NameValueCollection schedulerQueryParams = null)
		{
			var arr = new List<object>();

			dynamic typeDay = new ExpandoObject();
			typeDay.type = "day";
			typeDay.selected = false;

			dynamic typeWeek = new ExpandoObject();
			typeWeek.type = "week";
			typeWeek.selected = false;

			dynamic typeMonth = new ExpandoObject();
			typeMonth.type = "month";
			typeMonth.selected = false;
			typeMonth.adaptiveSlotHeight = Definition.MonthAdaptiveSlotHeight;
			typeMonth.eventsPerDay = Definition.MonthEventsPerDay;

			if (Definition.ShowViewDayButton)
			{
				arr.Add(typeDay);
			}

			if (Definition.ShowViewWeekButton)
			{
				arr.Add(typeWeek);
			}

			if (Definition.ShowViewMonthButton)
			{
				arr.Add(typeMonth);
			}

			// viewType is matched case-insensitively by substring, so "DayWeek" selects both the
			// day and the week views.
			if (schedulerQueryParams != null && !string.IsNullOrEmpty(schedulerQueryParams["viewType"]))
			{
				if (schedulerQueryParams["viewType"].ToLower().Contains("day"))
				{
					typeDay.selected = true;
				}

				if (schedulerQueryParams["viewType"].ToLower().Contains("week"))
				{
					typeWeek.selected = true;
				}

				if (schedulerQueryParams["viewType"].ToLower().Contains("month"))
				{
					typeMonth.selected = true;
				}
			}
			
			// When no included view was selected from the query, the definition's default view is
			// selected. If that view's button is hidden, its object is not in the array, so no
			// view ends up selected.
			if (!arr.Any(x => (bool)((dynamic)x).selected))
			{
				switch (Definition.SchedulerDefaultView)
				{
					case SchedulerViews.Day:
						typeDay.selected = "true";
						break;

					case SchedulerViews.Week:
						typeWeek.selected = "true";
						break;

					case SchedulerViews.Month:
						typeMonth.selected = "true";
						break;
				}
			}

			return arr.ToArray();
		}

		private void SetControlsReadOnly()
		{
			// Replaces the per-operation object with false, which turns off every edit operation.
			SchedulerControl.Options.Editable = false;
		}

		private void ReadQueryParams()
		{
			// The value is base64 text of a JSON array of URL query strings; only the entry whose
			// "index" equals this scheduler's Index is applied.
			var queryParams = Page.Request.QueryString["schedulers"];
			if (queryParams == null)
				return;

			// The bytes are decoded with the system's default code page.
			queryParams = Encoding.Default.GetString(Convert.FromBase64String(queryParams));
			var deserialize = JsonConvert.DeserializeObject<string[]>(queryParams);

			var queryString = deserialize
				.Select((args) => HttpUtility.ParseQueryString(args)).ToList();

			var schedulerQueryParams = queryString.Where(x => x["index"] == SchedulerControl.Index.ToString())
				.FirstOrDefault();

			if (schedulerQueryParams != null)
			{
				// A missing "date" converts to DateTime.MinValue and a missing "showWorkHours"
				// converts to false.
				SchedulerControl.Options.Date = Convert.ToDateTime(schedulerQueryParams["date"]);
				SchedulerControl.Options.ShowWorkHours = Convert.ToBoolean(schedulerQueryParams["showWorkHours"]);
				SchedulerControl.Options.Views = GetSchedulerViewOption(schedulerQueryParams);
			}
		}

		#endregion

		#region EventResources

		/// <summary>
		/// Returns null when no item has a color. Otherwise items are grouped by color string in
		/// order of first occurrence and numbered from 1. Each item's EventColor becomes its group
		/// number, and one resource entry is added per group with value set to the number and color
		/// and text set to the original string. For example, red, blue, red gives items "1", "2",
		/// "1" with red=1 and blue=2. Items with an empty color form their own group too.
		/// </summary>
		public List<object> GetResourcesIfNeed(List<KendoSchedulerControl.SchedulerItem> source)
		{
			if (source.Any(x => !string.IsNullOrEmpty(x.EventColor)))
			{
				dynamic resources = new ExpandoObject();
				resources.field = "eventColor";
				var colors = new List<object>();

				resources.dataSource = colors;
				IEnumerable<IGrouping<string, KendoSchedulerControl.SchedulerItem>> groupedEventColor =
					source.GroupBy((x) => x.EventColor);

				int counter = 1;
				foreach (var item in groupedEventColor)
				{
					dynamic color = new ExpandoObject();
					color.value = counter;
					color.color = item.Key;
					color.text = item.Key;
					colors.Add(color);
					foreach (var ident in item)
					{
						ident.EventColor = counter.ToString();
					}

					counter++;
				}

				var outResources = new List<object>();
				outResources.Add(resources);
				return outResources;
			}

			return null;
		}

		#endregion

		#region Source

		private List<KendoSchedulerControl.SchedulerItem> GetDynamicSource()
		{
			// Parameters calculated from the definition are merged with the form's parameters, and
			// a key found in both throws ArgumentException. When the definition yields no
			// parameters, the form's parameters are not passed.
			var valueGettersParams = Definition?.Parameters?.CalculateParams(this, true);
			if (valueGettersParams != null)
			{
				foreach (DictionaryEntry dicEntry in Form.Parameters.Values)
				{
					if (valueGettersParams.ContainsKey(dicEntry.Key))
					{
						throw new ArgumentException(string.Format(FormsWeb.Parametr0IstniejeNaLiscieParametrowFormularza, dicEntry.Key));
					}
					valueGettersParams[dicEntry.Key] = dicEntry.Value;
				}
			}
			// The out parameter sets _listDefinition, which GetItem needs for every row.
			var dataRows = ListId.GetValue(this).ExecuteListQuery(out _listDefinition, this, Form, null, valueGettersParams).Rows
				.Cast<DataRow>().ToList();

			return dataRows
				.Select((row) => GetItem(row)).ToList();
		}

		private KendoSchedulerControl.SchedulerItem GetItem(DataRow row)
		{
			// The row is stored in Configuration before the values are evaluated so that value
			// expressions see this row. Because of this, items are built one row at a time and
			// each row overwrites the previous row's data.
			var lstPName = _listDefinition.DataLoaderDefinition.LoaderInstance.PrimaryKey;
			var primaryKey = row[lstPName].ToString();
			this.Configuration.SetData("ListDefinition", _listDefinition);
			this.Configuration.SetData("SelectedId", primaryKey);
			this.Configuration.SetData("SelectedRow", row);

			// When group registration is in use, only the list columns referenced by the four
			// value expressions are copied into a fresh record, with leading backslashes removed
			// from their paths.
			if (Definition.ListExpressionGroupRegistration?.IsUsed == true && ListId != null && !ListId.IsNullOrEmpty())
			{
				var tree = ListColumnTreeCache.Instance.GetTree(ListId.GetValue(this));
				rowDataRec = new VTS2.Base.Data.DataRecord(tree.SchemaGetter(null));
				List<string> paths = new List<string>();
				if (StartDateValue is ExpressionValue<DateTime> v1)
				{
					var hash = v1.GetReferencedPaths("List") ?? new HashSet<string>();
					paths.AddRange(hash.Select(x => x.TrimStart('\\')).ToList());
				}

				if (EndDateValue is ExpressionValue<DateTime> v2)
				{
					var hash = v2.GetReferencedPaths("List") ?? new HashSet<string>();
					paths.AddRange(hash.Select(x => x.TrimStart('\\')));
				}

				if (TitleValue is ExpressionValue<string> v3)
				{
					var hash = v3.GetReferencedPaths("List") ?? new HashSet<string>();
					paths.AddRange(hash.Select(x => x.TrimStart('\\')));
				}
				
				if (EventColor is ExpressionValue<string> v4)
				{
					var hash = v4.GetReferencedPaths("List") ?? new HashSet<string>();
					paths.AddRange(hash.Select(x => x.TrimStart('\\')));
				}

				// Distinct removes repeats, since several expressions can reference the same
				// column.
				foreach (var path in paths.Distinct())
				{
					rowDataRec[path] = row[path];
				}
			}
			else
			{
				rowDataRec = null;
			}
			// The values are evaluated only after this row's data is in place, which is why this
			// step comes last.
			return new KendoSchedulerControl.SchedulerItem()
			{
				Id = primaryKey,
				Start = StartDateValue.GetValue(this),
				End = EndDateValue.GetValue(this),
				Title = TitleValue.GetValue(this),
				EventColor = EventColor.GetValue(this)
			};
		}

		#endregion

		public override ValueExpressionRunner FillExpressionGroupRunnerData(ValueExpression a_ve, ExpressionGroupRunner a_egr)
		{
			var runner = base.FillExpressionGroupRunnerData(a_ve, a_egr);
			// The current row's record is loaded only for expressions that use the "List" context
			// and only while GetItem has set one.
			if (a_ve.DataContextNames.Contains("List") && rowDataRec != null)
			{
				runner.ReloadTreeData(Definition.ListExpressionGroupRegistration, rowDataRec);
			}

			return runner;
		}

		protected override VTS2.Base.Data.DataRecord GetCtlTreeRecord(HashSet<string> referencedPaths)
		{
			var record = base.GetCtlTreeRecord(referencedPaths);
			// Adds the current event id and dates as getters, so they are read when the record is
			// filled, not when the dictionary is built.
			FillCtlTree(record, referencedPaths, new Dictionary<string, Func<object>>
			{
				{"CurrentEventId", () => CurrentEventId},
				{"CurrentEventEndDate", () => CurrentEventEndDate},
				{"CurrentEventStartDate", () => CurrentEventStartDate},
			});
			return record;
		} 
	}
}

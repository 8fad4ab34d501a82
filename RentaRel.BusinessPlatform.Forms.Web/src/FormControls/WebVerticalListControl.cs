/*
 * Container that repeats one complex control definition side by side, once for each element of a
 * data list. The list is resolved from MainDataSource through DataAccess. Definition children are
 * not added through AddBaseControl. FillControlCollection builds one header row of width cells and
 * one data row holding a WebPortlet per element, each bound to its element and list index. With
 * FirstColumnAsHeader, pre-render removes the first column from every portlet except the first, so
 * only the first portlet shows the header column.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Web.UI.WebControls;
using RentaRel.archITekt.Core.Data;
using RentaRel.BusinessPlatform.Common.DynamicValues;
using RentaRel.BusinessPlatform.Common.Web;
using RentaRel.BusinessPlatform.Forms.Attributes;
using RentaRel.BusinessPlatform.Forms.ControlDefinitions;
using RentaRel.BusinessPlatform.Forms.ControlDefinitions.Abstract;
using RentaRel.BusinessPlatform.Forms.DataAccess;
using RentaRel.BusinessPlatform.Forms.Exceptions;
using RentaRel.BusinessPlatform.Forms.Web.Bootstrap;
using RentaRel.BusinessPlatform.Forms.Web.Resources;
using Lang = RentaRel.BusinessPlatform.Forms.Web.Resources.Lang;
using RentaRel.BusinessPlatform.Common.Serialization;
using VTS2.Base.Data;
using IDataList = RentaRel.archITekt.Core.Data.IDataList;
using UnitType = System.Web.UI.WebControls.UnitType;
using RentaRel.BusinessPlatform.Forms.Web.ControlBase;
using System.Web.UI;

namespace RentaRel.BusinessPlatform.Forms.Web.FormControls
{
    [ControlDefinition(typeof(VerticalListDefinition))]
    public class WebVerticalListControl : WebBaseContainer,
        Forms.ControlInterfaces.IVerticalListControl
    {
        /// <summary>
        /// The template for each element: the definition's first control, cast to
        /// ComplexControlDefinition.
        /// </summary>
        private readonly ComplexControlDefinition m_recurrentControl;

		public VtsPathWrapper MainDataSource { get; set; }

		public bool FirstColumnAsHeader { get; set; }

		public DynamicValue<int> ElementColumnSpan { get; set; }

        private IDataList ListElement
        {
            get
            {
                // The list is resolved again on every access; a null result throws
                // ListEmptyException naming the data source.
                var listElement = DataAccess.GetDescendant<IDataList>(this, MainDataSource, this);
                if(listElement == null)
                {
                    throw new ListEmptyException(string.Format(Lang.FormsWeb.GetListNieUdaloSiePobracListyZrodloDanych0,MainDataSource), MainDataSource.DataSource, this);
                }
                return listElement;
            }
        }

        /// <summary>Returns number of elements in containing list.</summary>
        private int ListLenght
        {
            // Each read resolves the list again, so both loops in FillControlCollection re-resolve
            // it on every iteration.
            get
            {
                return ListElement?.Count ?? 0;
            }
        }

        /// <summary>Returns the list marker index of the main data source, or -1 when it cannot be determined.</summary>
        public int ListMarkerIndex
        {
            get
            {
                // Any DataAccess that is not a DataAccessProxy yields -1.
                var dataAccess = this.DataAccess as DataAccessProxy;
                if (dataAccess == null)
                    return -1;

                return dataAccess.GetListMarkerIndex(this, MainDataSource.DataSource, this);
            }
        }

        /// <summary>Portlets created for the list elements.</summary>
        private List<WebPortlet> cControls = new List<WebPortlet>();

		public WebVerticalListControl(VerticalListDefinition a_boContainer)
			: base(a_boContainer)
		{
			MainDataSource = a_boContainer.MainDataSource;
			FirstColumnAsHeader = a_boContainer.FirstColumnAsHeader;
			ElementColumnSpan = a_boContainer.ElementColumnSpan;
			m_recurrentControl = a_boContainer.Controls[0] as ComplexControlDefinition;
		}

		/// <summary>
		/// Intentionally empty, so definition children are not added; the portlets are built in
		/// FillControlCollection instead.
		/// </summary>
		public override void AddBaseControl(WebBaseControl baseControl)
		{
        //skip loading of content in constructor
		}

		protected override void FillControlCollection()
		{
			base.FillControlCollection();

			var headerRow = new Row();
			for (int i = 0; i < ListLenght; i++)
			{
				// Both operands are int, so the division below is truncated before it is stored as
				// a double.
				var columns = m_recurrentControl.ColumnCount * ListLenght;
				var column = (double)ListLenght;

				if (FirstColumnAsHeader)
				{
					if (m_recurrentControl.ColumnCount < 2)
					{
						throw new FormControlException("In 'First column as headline' number of columns must not be less than 2.", this);
					}

					// Example: ColumnCount 3 and 2 elements give columns 6; cell 0 gets 6/3 = 2,
					// which is 50%, and cell 1 gets 6/2 = 3, about 33.33%, because later portlets
					// lose their header column.
					column = columns / (i == 0 ? m_recurrentControl.ColumnCount : m_recurrentControl.ColumnCount - 1);
				}

				// Without FirstColumnAsHeader every cell gets 100/elementCount percent, for
				// example 50% each for 2 elements.
				var cell = new Cell { Width = new Unit((100d / column), UnitType.Percentage) };
				headerRow.Cells.Add(cell);
			}

			m_tbContentTable.Rows.Add(headerRow);

			// Defaults to 12 when no value is set; only values from 1 to 12 are accepted.
			var columnSpan = DynamicValue.GetValueOrDefault(ElementColumnSpan, this, 12);

			if (columnSpan < 1 || columnSpan > 12)
			{
				throw new FormControlException($"Element column span has invalid value: {columnSpan}. Please specify number between 1 and 12.", this);
			}

			var dataRow = new Row();
			for (int i = 0; i < ListLenght; i++)
			{
                var wpControl = new WebPortlet(m_recurrentControl) {ParentContainer = this};
                // The list marker index and element position tell the portlet's data sources which
                // list item to bind to.
                wpControl.DataSourceInitializers.Add(new DataSourceInitializationInfo(this.ListMarkerIndex, i));

                // ListElement must implement IWithDataElement or the cast throws; a null item at i
                // falls back to resolving MainDataSource relative to the new portlet.
                var element =
                    ((IWithDataElement)this.ListElement)[i] ??
                    this.DataAccess.GetDescendant<IDataElement>(wpControl, MainDataSource, wpControl);

				wpControl.ParentElement = element;
				// A null element at this point would throw NullReferenceException when reading Id.
				wpControl.ParentElementID = element.Id;
				wpControl.SetDataProxy(element);

				var cell = new Cell { ColumnSpan = columnSpan };

				cell.Controls.Add(wpControl);
				dataRow.Cells.Add(cell);

				cControls.Add(wpControl);
			}

			m_tbContentTable.Rows.Add(dataRow);
		}

		/// <summary>
		/// Returns the UniqueID of the portlet that contains a control with the given UniqueID, or
		/// null if none contains it.
		/// </summary>
		public string GetBasePanelControlUniqueID(string controlUniqueID)
		{
			foreach (var configurableControl in cControls)
			{
				if (configurableControl.FlattenChildren().Any(x => x.UniqueID == controlUniqueID))
					return configurableControl.UniqueID;
			}
			return null;
		}

		protected override void OnPreRender(EventArgs a_e)
		{
			base.OnPreRender(a_e);

			// The first portlet keeps its first column as the header; every later portlet has that
			// column removed.
			if (FirstColumnAsHeader && cControls.Count > 1)
			{
				cControls.GetRange(1, cControls.Count - 1)
					.ForEach(RemoveFirstColumn);
			}
		}

		/// <summary>
		/// Removes cell 0 from each row that has cells. When that cell holds a sub-form spanning
		/// all the portlet's columns, it recurses into the sub-form instead, so the sub-form's
		/// first column is removed and the spanning cell stays.
		/// </summary>
		private static void RemoveFirstColumn(WebPortlet a)
		{
			for (int i = 0; i < a.InnerTable.Rows.Count; i++)
			{
				if (a.InnerTable.Rows[i].Cells.Count > 0)
				{
					var wsControl = a.InnerTable.Rows[i].Cells[0].Controls.Count > 0 ? a.InnerTable.Rows[i].Cells[0].Controls[0] as WebSubFormControl : null;
					if ((wsControl != null) && (wsControl.ColumnSpan == a.ColumnCount))
					{
						RemoveFirstColumn(wsControl.SubFormControl);
					}
					else
					{
						a.InnerTable.Rows[i].Cells.RemoveAt(0);
					}
				}
			}
		}

		protected override DataRecord GetCtlTreeRecord(HashSet<string> a_referencedPaths)
		{
			var record = base.GetCtlTreeRecord(a_referencedPaths);
			// The delegates are passed to FillCtlTree, which can read the current MainDataSource
			// and FirstColumnAsHeader values.
			FillCtlTree(record, a_referencedPaths, new Dictionary<string, Func<object>>
                {
                    { "MainDataSource", () =>   { return MainDataSource; }},
                    { "FirstColumnAsHeader", () => { return FirstColumnAsHeader; }}
                });
			return record;
		}
	}
}

/*
 * Lets a user search persons by first name, last name, identifier and login, then add the selected
 * persons to a hierarchy or assign them a work place. Criteria are validated by the SearchPanel
 * and saved into StateItemPerson; FindItems later reads them from that state, not from the text
 * boxes, and returns one page of persons as a DataTable for a four-column grid. InitControl reads
 * the navigation parameters on the first request and turns on add mode (add button and info panel)
 * or work-place mode (choose button). Those modes, the criteria and the grid settings go through
 * ControlState: LoadState and LoadPageState restore them, and SaveState writes them after
 * validation and in every PreRender. The two template classes create the criteria boxes and
 * toolbar buttons directly in this control's fields, so those fields exist only after the
 * SearchPanel has instantiated the templates.
 */
using System;
using System.Data;
using System.Web.UI;
using System.Web.UI.WebControls;
using RentaRel.Framework.Web.Core;
using RentaRel.Framework.Web.Core.Navigation;
using RentaRel.Framework.Web.Core.Navigation.QueryNavigator;
using RentaRel.Framework.Web.Core.WebControls;
using RentaRel.Framework.Web.Navigation.QueryNavigator;
using RentaRel.Framework.Web.WebControls;
using RentaRel.Identity.Provider.WebControls.Common;

namespace RentaRel.Identity.Provider.WebControls.HierarchyModule.HierarchyPerson
{
    using Unit = System.Web.UI.WebControls.Unit;
    using UnitType = System.Web.UI.WebControls.UnitType;
	public class PersonSearch : ScriptedMessageControl, IControlState<StateItemPerson>
	{
		/// <summary>
		/// Created lazily by the ControlState getter, so reads never return null; if the setter
		/// stores null, the next read replaces it with an empty state.
		/// </summary>
		private StateItemPerson m_controlState;

		protected SearchPanel m_searchPanel;

        Button m_addPerson;
        /// <summary>
        /// These two flags are set only by InitControl or copied back from ControlState by
        /// LoadPageState; SetButtonVisibility turns them into control visibility.
        /// </summary>
        bool m_addPersonVisible;
        bool m_chooseVisible;
        TextBoxControlExt m_firstName;
        TextBoxControlExt m_login;
        Label m_HierarchyName;
        Panel m_infoPanel;
        TextBoxControlExt m_lastName;
        Label m_PersonName;
        TextBoxControlExt m_primaryId;
        private readonly Action SetWorkPlaceSuccess;
        /// <summary>
        /// Not stored in ControlState, so it only carries the outcome within the postback that runs
        /// m_choose_Click; it starts false on every request.
        /// </summary>
        private bool m_addWorkPlaceResult;
        private readonly Action Error;
        Button m_choose;
        Button m_edit;
        private Button m_back;

        public StateItemPerson ControlState
        {
            get
            {
                if (m_controlState == null)
                {
                    m_controlState = new StateItemPerson();
                }
                return m_controlState;
            }
            set
            {
                m_controlState = value;
            }
        }
        protected int? HierarchyId
        {
            get;
            set;
        }
        /// <summary>
        /// Each read calls Framework.ObjectBuilder.GetInstance; this class does not keep the
        /// result, so every use resolves the service again.
        /// </summary>
        static Hierarchy.ServiceLayer.IHierarchyServices<Hierarchy.DomainModel.Person> hierarchyService
        {
            get
            {
                return Framework.ObjectBuilder.GetInstance<Hierarchy.ServiceLayer.IHierarchyServices<Hierarchy.DomainModel.Person>>();
            }
        }
        protected int? PersonId
        {
            get;
            set;
        }
        static Hierarchy.ServiceLayer.IPersonServices PersonService
        {
            get
            {
                return Framework.ObjectBuilder.GetInstance<Hierarchy.ServiceLayer.IPersonServices>();
            }
        }
        /// <summary>
        /// Not nullable: if UnitId is missing or not an integer, it keeps the value copied from
        /// state, which is 0 for a new state.
        /// </summary>
        protected int SlaveUnitID
        {
            get;
            set;
        }
        protected int? WorkPlaceHierarchyID
        {
            get;
            set;
        }
        /// <summary>
        /// The two callbacks are built once, so the click handlers can register these same
        /// delegates with the domain events. Error posts a form error; SetWorkPlaceSuccess posts an
        /// info message and sets m_addWorkPlaceResult, which m_choose_Click sends back as
        /// AddWorkPlaceResult.
        /// </summary>
        public PersonSearch()
            : base()
        {
            Error = () =>
            {
                AddMessage(Resources.PolishResources.ErrorOccured, VALIDATOR_TYPE.FORM_ERROR);
            };

            SetWorkPlaceSuccess = () =>
            {
                AddMessage(Resources.PolishResources.WorkPlaceSaved, VALIDATOR_TYPE.FORM_INFO);
                m_addWorkPlaceResult = true;
            };
        }
        protected override void CreateChildControls()
        {
            // Removes any children from an earlier build, so calling this method again does not
            // add the panels twice.
            Controls.Clear();

            // Info Panel init

            m_infoPanel = new Panel
            {
                ID = "m_infoPanel",
                Visible = true,
			};
			m_infoPanel.Style[HtmlTextWriterStyle.TextAlign] = "left";

			Table table = new Table
			{
				CssClass = "CSS_InfoTable"
			};

			TableRow row = new TableRow();

			TableCell cell = new TableCell
			{
				CssClass = "CSS_LabelInfo",
				Text = Resources.PolishResources.HierarchyName + ": "
			};

			row.Cells.Add(cell);

			cell = new TableCell
			{
				CssClass = "CSS_TextInfo"
			};

			// Filled by BindData with the HTML-encoded hierarchy name, or the Empty resource when
			// there is no HierarchyId.
			m_HierarchyName = new Label
			{
				ID = "m_HierarchyName"
			};

			cell.Controls.Add(m_HierarchyName);

			row.Cells.Add(cell);

			cell = new TableCell
			{
				CssClass = "CSS_LabelInfo",
				Text = Resources.PolishResources.Superior + ": "
			};

			row.Cells.Add(cell);

            cell = new TableCell
            {
                CssClass = "CSS_TextInfo"
            };

            // Shows the superior taken from PersonId as "FirstName LastName"; see BindData.
            m_PersonName = new Label
			{
				ID = "m_PersonName"
			};

			cell.Controls.Add(m_PersonName);

			row.Cells.Add(cell);

			table.Rows.Add(row);

			m_infoPanel.Controls.Add(table);

			Controls.Add(m_infoPanel);

            // Search controls init
            m_searchPanel = new SearchPanel
            {
                ID = "m_searchPanel",
                CriteriaBoxTemplate = new CriteriaBoxTemplate { Owner = this },
                SelectedItemToolbarTemplate = new SelectedItemToolbarTemplate { Owner = this },
                SearchErrorDomainEvent = Hierarchy.DomainModel.DomainEvents.SearchError,
                FindItemsDelegate = FindItems,
                LabelClass = "CSS_Label",
                ButtonClass = "CSS_Button"
            };

            // ValidatingCriteria can cancel the search and set a message. ValidatedCriteria saves
            // the new criteria into ControlState, which is where FindItems reads them, so each
            // search uses what the user has just typed.
            m_searchPanel.ValidatingCriteria += m_searchPanel_ValidatingCriteria;
            m_searchPanel.ValidatedCriteria += m_searchPanel_ValidatedCriteria;

            Controls.Add(m_searchPanel);

            GridControlExt grid = m_searchPanel.ResultGrid;

            // Selected values are the Id keys of the rows; the add and choose handlers turn them
            // back into integer person ids.
            grid.DataKeyField = "Id";

            // The page-size choices are 5 and 10 rows; LoadState applies a saved RecordPerPage
            // only when it is greater than 0.
            grid.RecordPerPageOptions = "5, 10";

            grid.DataKeyField = "Id";

            string colName = "FirstName";

            grid.DefaultSortColumn = colName;

            // Each DataField names a column the grid reads from the DataTable that FindItems
            // returns; all four columns can be sorted.
            GridControlColumn column = new GridControlColumn
            {
                Sortable = true,
                Width = 200,
                DataField = colName,
                HeaderText = Resources.PolishResources.FirstName
            };

            grid.Columns.Add(column);

            column = new GridControlColumn
            {
                Sortable = true,
                Width = 250,
                DataField = "LastName",
                HeaderText = Resources.PolishResources.LastName
            };

            grid.Columns.Add(column);

            column = new GridControlColumn
            {
                Sortable = true,
                Width = 250,
                DataField = "PrimaryId",
                HeaderText = Resources.PolishResources.Identifier
            };

            grid.Columns.Add(column);
            column = new GridControlColumn
            {
                Sortable = true,
                Width = 150,
                DataField = "Login",
                HeaderText = Resources.PolishResources.Login
            };

            grid.Columns.Add(column);

            Table table1 = new Table
            {
                Width = new Unit(100, UnitType.Percentage)
            };

            row = new TableRow();

            cell = new TableCell
            {
                HorizontalAlign = HorizontalAlign.Right
            };

            m_back = new Button
            {
                ID = "m_back",
                Text = Resources.PolishResources.Back,
                Visible = true,
                CssClass = "CSS_Button"
            };
            // Back returns to the previous screen with no arguments, while the add and choose
            // handlers pass result parameters.
            m_back.Click += new EventHandler(m_back_Click);
            m_searchPanel.Controls.Add(m_back);

            cell.Controls.Add(m_back);

            row.Cells.Add(cell);

            table1.Rows.Add(row);

            Controls.Add(table1);
        }
        public override void InitControl(QueryArgNavigation a_NavigationArg)
        {
            base.InitControl(a_NavigationArg);
            // Parameters are read only on the first request; on postbacks the same values come
            // from ControlState through LoadPageState.
            if (Page.IsPostBack)
            {
                return;
            }
			int result;
            if (a_NavigationArg.Params.ContainsKey("HierarchyId"))
            {
                // A value that is not an integer gives null. A valid id makes the grid
                // multiselect, so several persons can be added at once.
                HierarchyId = int.TryParse(a_NavigationArg.Params["HierarchyId"], out result) ? result : (int?)null;
                if (HierarchyId != null)
                {
                    m_searchPanel.ResultGrid.Multiselect = true;
                }
            }
            if (a_NavigationArg.Params.ContainsKey("WorkPlaceHierarchyId"))
            {
                // int.TryParse leaves result at 0 on failure, so a non-numeric value stores 0
                // here, not null, and the choose button is shown in either case.
                int.TryParse(a_NavigationArg.Params["WorkPlaceHierarchyId"], out result);
                WorkPlaceHierarchyID = result;
                m_chooseVisible = true;
                if (WorkPlaceHierarchyID != null)
                {
                    m_searchPanel.ResultGrid.Multiselect = true;
                }
            }
            if (a_NavigationArg.Params.ContainsKey("UnitId"))
            {
                result = 0;
                if (int.TryParse(a_NavigationArg.Params["UnitId"], out result))
                {
                    SlaveUnitID = result;
                }
            }
            if (a_NavigationArg.Params.ContainsKey("PersonId"))
            {
				// Add mode turns on even when PersonId is missing or invalid; BindData then shows
				// the Empty resource as the superior.
				PersonId = int.TryParse(a_NavigationArg.Params["PersonId"], out result) ? result : (int?)null;
                m_addPersonVisible = true;
            }
        }
        protected override void OnInit(EventArgs e)
        {
            base.OnInit(e);
            // Restores mode fields and grid multiselect from ControlState during Init, before
            // InitControl and postback handlers read them.
            LoadPageState();
        }
        protected override void OnPreRender(EventArgs e)
        {
            base.OnPreRender(e);
          
            // Order matters: BindData fills the info labels, SaveState then records the final
            // values after any click handler ran, and SetButtonVisibility applies the mode flags
            // last.
            BindData();

            SaveState();

            SetButtonVisibility();
        }

        protected override void LoadState()
        {
            base.LoadState();
            LoadPageState();

            // Puts the saved criteria back into the text boxes, so they keep the last values
            // across navigation.
            m_login.Text = ControlState.Login;

            m_lastName.Text = ControlState.LastName;

            m_firstName.Text = ControlState.FirstName;

            m_primaryId.Text = ControlState.PrimaryId;

            m_searchPanel.ResultPanelVisible = ControlState.ResultPanelVisible;

            GridControlExt grid = m_searchPanel.ResultGrid;

            // true gives "asc" and false gives "desc"; null keeps the grid's current sort order.
            // This is the reverse of the mapping in SaveState.
            grid.SortOrder = ControlState.IsSortingAscending.HasValue ?
                ControlState.IsSortingAscending.Value ? "asc" : "desc"
                : grid.SortOrder;

            grid.SortName = ControlState.SortByField;

            // Only one value is restored, the first one SaveState stored.
            if (!String.IsNullOrEmpty(ControlState.GridSelectedItem))
                grid.SetSelectedValue(ControlState.GridSelectedItem);

            // A null or non-positive page size or page number leaves the grid's own value
            // unchanged. For example, a saved RecordPerPage of 10 shows 10 rows, and a saved 0
            // keeps the default.
            if (ControlState.RecordPerPage.HasValue)
                if (ControlState.RecordPerPage.Value > 0)
                    grid.RecordPerPage = ControlState.RecordPerPage;

            if (ControlState.CurrentPage.HasValue)
                if (ControlState.CurrentPage.Value > 0)
                    grid.CurrentPage = ControlState.CurrentPage;
        }

        protected override void SaveState()
        {
            base.SaveState();

            ControlState.Login = m_login.Text;

            ControlState.LastName = m_lastName.Text;

            ControlState.FirstName = m_firstName.Text;

            ControlState.PrimaryId = m_primaryId.Text;

            ControlState.ResultPanelVisible = m_searchPanel.ResultPanelVisible;

            ControlState.ChooseVisible = m_chooseVisible;

            ControlState.HierarchyID = HierarchyId;

            ControlState.WorkPlaceHierarchyID = WorkPlaceHierarchyID;

            ControlState.SlaveUnitID = SlaveUnitID;

            ControlState.AddPersonVisible = m_addPersonVisible;
            ControlState.PersonId = PersonId;

            GridControlExt grid = m_searchPanel.ResultGrid;

            ControlState.SortByField = grid.SortName;

            // Compares without regard to case: "ASC" or "asc" gives true, "desc" gives false, and
            // null stays null, so LoadState can tell an unknown order from descending.
            ControlState.IsSortingAscending = grid.SortOrder == null ? (bool?)null :
                grid.SortOrder.Equals("asc", StringComparison.OrdinalIgnoreCase);

            ControlState.RecordPerPage = grid.RecordPerPage;

			// Only the first selected id is kept, even when the grid is multiselect.
			ControlState.GridSelectedItem = grid.SelectedValues.Count > 0 ? grid.SelectedValues[0] : null;

            ControlState.CurrentPage = grid.CurrentPage;

            ControlState.Multiselect = grid.Multiselect;
        }

        void BindData()
        {
            // Labels are filled only in add mode; in other modes the info panel is hidden by
            // SetButtonVisibility.
            if (m_addPersonVisible)
            {
                if (PersonId.HasValue)
                {
                    var personDt = PersonService.GetPersonById(PersonId.Value);
                    m_PersonName.Text = personDt.FirstName + " " + personDt.LastName;
                }
                else
                {
                    m_PersonName.Text = Resources.PolishResources.Empty;
                }

                if (HierarchyId.HasValue)
                {
                    var hierarchyDT = hierarchyService.GetHierarchyById(HierarchyId.Value);

                	// The hierarchy name is encoded with TextHtmlEncoder before it is set on the
                	// label.
                	m_HierarchyName.Text = TextHtmlEncoder.HtmlEncodeForLabel(hierarchyDT.Name);
                }
                else
                {
                    m_HierarchyName.Text = Resources.PolishResources.Empty;
                }
            }
        }
        /// <summary>
        /// Shared by OnInit and LoadState; copies the mode and parameter fields, but not the
        /// criteria, from ControlState into the live fields.
        /// </summary>
        private void LoadPageState()
        {
            m_chooseVisible = ControlState.ChooseVisible;
            HierarchyId = ControlState.HierarchyID;
            SlaveUnitID = ControlState.SlaveUnitID;
            m_searchPanel.ResultGrid.Multiselect = ControlState.Multiselect;
            WorkPlaceHierarchyID = ControlState.WorkPlaceHierarchyID;
            PersonId = ControlState.PersonId;
            m_addPersonVisible = ControlState.AddPersonVisible;
        }
        void m_addPerson_Click(object sender, EventArgs e)
        {
            // Without a target hierarchy nothing is added; the user gets the error message and
            // stays on this screen.
            if (!HierarchyId.HasValue)
            {
                Error();
                return;
            }
            if (m_searchPanel.IsRowSelected())
            {
                Hierarchy.ServiceLayer.HierarchyDT hierarchyItem = null;
                // The Error callback is registered only for the using block, so service errors
                // raised while adding show the form error message.
                using (Hierarchy.DomainModel.DomainEvents.Error.Register(Error))
                {
					// One AddNewItemToHierarchy call per selected id, with PersonId as the
					// superior, which may be null. hierarchyItem keeps only the last result: with
					// selected ids "12" and "15", AddRelationResult reports the call for 15.
					foreach (var id in m_searchPanel.ResultGrid.SelectedValues)
						hierarchyItem = hierarchyService.AddNewItemToHierarchy(HierarchyId.Value, PersonId, Convert.ToInt32(id));
				}

				// Returns to the previous screen with the hierarchy ID and a "True"/"False" flag;
				// nothing happens when no row is selected.
				QueryArgNavigation arg = new QueryArgNavigation();
				arg.Params.Add("ID", HierarchyId.Value.ToString());
				arg.Params.Add("AddRelationResult", hierarchyItem != null ? bool.TrueString : bool.FalseString);
				MovePrev(arg);
			}
		}

		private void m_back_Click(object sender, EventArgs e)
        {
            MovePrev(null);
        }
        void m_choose_Click(object sender, EventArgs e)
        {
            if (m_searchPanel.IsRowSelected())
            {
                if (WorkPlaceHierarchyID != null)
                {
                    
                    // Both callbacks are registered around the whole loop, so a success for any
                    // one person sets m_addWorkPlaceResult to true.
                    using (Hierarchy.DomainModel.DomainEvents.ActionSuccess.Register(SetWorkPlaceSuccess))
                    {
                        using (Hierarchy.DomainModel.DomainEvents.Error.Register(Error))
                        {
                            foreach (var id in m_searchPanel.ResultGrid.SelectedValues)
                            {
                                // Ids that are not integers are skipped; each valid person gets
                                // the same work-place hierarchy and SlaveUnitID.
                                if (WorkPlaceHierarchyID != null && int.TryParse(id, out int personID))
                                    PersonService.SetWorkPlace(personID, WorkPlaceHierarchyID.Value, SlaveUnitID);
                            }
							// The selection is cleared after the assignments, before the control
							// navigates back.
							m_searchPanel.ResultGrid.SelectedValues.Clear();
						}
                    }
                    QueryArgNavigation arg = new QueryArgNavigation();
                    // bool.ToString gives "True" or "False", the same strings the add handler uses
                    // through bool.TrueString and bool.FalseString.
                    arg.Params.Add("AddWorkPlaceResult", m_addWorkPlaceResult.ToString());
                    MovePrev(arg);
                }
            }
        }
        void m_edit_Click(object sender, EventArgs e)
        {
        }
        void SetButtonVisibility()
        {
            m_edit.Visible = false;
            // The two modes do not exclude each other: if both parameters were passed, the choose
            // and add buttons are both shown.
            m_choose.Visible = m_chooseVisible;
            m_addPerson.Visible = m_addPersonVisible;
            m_infoPanel.Visible = m_addPersonVisible;
        }
        DataTable FindItems(int? a_firstIndex, int? a_maxCount, string a_sortedProperty, bool? a_sortAscending,
            out int a_allItemCount)
        {
            // Criteria come from ControlState, that is the values last saved by SaveState, not the
            // text boxes. HierarchyId and WorkPlaceHierarchyID are passed as filters too. The
            // SearchPanel supplies the paging and sort arguments and gets the total count through
            // a_allItemCount.
            var personList = PersonService.GetPersonByParametersWithLogin(ControlState.Login, ControlState.FirstName, ControlState.LastName,
                ControlState.PrimaryId, HierarchyId, WorkPlaceHierarchyID, a_firstIndex, a_maxCount, a_sortedProperty, a_sortAscending,
                out a_allItemCount);

            return PersonService.GetDataTablePerson(personList);
        }

        void m_searchPanel_ValidatingCriteria(object sender, ValidatingCriteriaEventArgs e)
        {
            string message;
            // The || chain stops at the first field that fails, so message comes from the first
            // failing box in the order first name, last name, identifier, login. When all four
            // pass, message is whatever m_login.Validate returned.
            e.Cancel = !m_firstName.Validate(out message)
                || !m_lastName.Validate(out message)
                || !m_primaryId.Validate(out message)
                || !m_login.Validate(out message);

            e.Message = message;
        }

        void m_searchPanel_ValidatedCriteria(object sender, EventArgs e)
        {
            SaveState();
        }


        /// <summary>
        /// Builds a two-row table of label and text box pairs at widths of 15% and 35%, and stores
        /// the boxes in Owner's fields so that validation, LoadState and SaveState can reach them.
        /// Owner must be set before InstantiateIn runs; CreateChildControls sets it in the object
        /// initializer.
        /// </summary>
        private class CriteriaBoxTemplate : ITemplate
        {
            public PersonSearch Owner;
            public void InstantiateIn(Control container)
            {
                Table table3 = new Table
                {
                    ID = "searchTable",
                    Width = new Unit(100d, UnitType.Percentage)
                };

                TableRow row3 = new TableRow();

                TableCell cell7 = new TableCell
                {
                    Width = new Unit(15d, UnitType.Percentage),
                    CssClass = "CSS_Label",
                    Text = Resources.PolishResources.FirstName + ": "
                };

                row3.Cells.Add(cell7);

                cell7 = new TableCell
                {
                    Width = new Unit(35d, UnitType.Percentage),
                    CssClass = "CSS_Label"
                };

                Owner.m_firstName = new TextBoxControlExt
                {
                    ID = "m_firstName",
                    Text = "",
                    Visible = true,
                    Width = new Unit(98d, UnitType.Percentage),
                    CssClass = "CSS_TextBox"
				};

                cell7.Controls.Add(Owner.m_firstName);

				row3.Cells.Add(cell7);

                cell7 = new TableCell
                {
                    Width = new Unit(15d, UnitType.Percentage),
                    CssClass = "CSS_Label",
                    Text = Resources.PolishResources.LastName + ": "
                };

                row3.Cells.Add(cell7);

                cell7 = new TableCell
                {
                    Width = new Unit(35d, UnitType.Percentage),
                    CssClass = "CSS_Label"
                };

                Owner.m_lastName = new TextBoxControlExt
                {
                    ID = "m_lastName",
                    Text = "",
                    Visible = true,
                    Width = new Unit(98d, UnitType.Percentage),
                    CssClass = "CSS_TextBox"
				};

                cell7.Controls.Add(Owner.m_lastName);

                row3.Cells.Add(cell7);

                table3.Rows.Add(row3);

                row3 = new TableRow();

                cell7 = new TableCell
                {
                    Width = new Unit(15d, UnitType.Percentage),
                    CssClass = "CSS_Label",
                    Text = Resources.PolishResources.Identifier + ": "
                };

                row3.Cells.Add(cell7);

                cell7 = new TableCell
                {
                    Width = new Unit(35d, UnitType.Percentage),
                    CssClass = "CSS_Label"
                };

                Owner.m_primaryId = new TextBoxControlExt
                {
                    ID = "m_primaryId",
                    Visible = true,
                    Text = "",
                    Width = new Unit(98d, UnitType.Percentage),
                    CssClass = "CSS_TextBox"
                };

                cell7.Controls.Add(Owner.m_primaryId);

                row3.Cells.Add(cell7);

                cell7 = new TableCell
                {
                    Width = new Unit(15d, UnitType.Percentage),
                    CssClass = "CSS_Label",
                    Text = Resources.PolishResources.Login + ": "
                };

                row3.Cells.Add(cell7);

                cell7 = new TableCell
                {
                    Width = new Unit(35d, UnitType.Percentage),
                    CssClass = "CSS_Label"
                };

                Owner.m_login = new TextBoxControlExt
                {
                    ID = "m_login",
                    Text = "",
                    Visible = true,
                    Width = new Unit(98d, UnitType.Percentage),
                    CssClass = "CSS_TextBox"
                };

                cell7.Controls.Add(Owner.m_login);

                row3.Cells.Add(cell7);

                table3.Rows.Add(row3);

                container.Controls.Add(table3);
            }
        }
        /// <summary>
        /// Creates the choose, add and edit buttons on Owner and wires them to Owner's handlers.
        /// Their Visible = true is overwritten in every PreRender by SetButtonVisibility.
        /// </summary>
        private class SelectedItemToolbarTemplate : ITemplate
        {
            public PersonSearch Owner;
            public void InstantiateIn(Control container)
            {
                Owner.m_choose = new Button
                {
                    ID = "m_choose",
                    Text = Resources.PolishResources.Przypisz,
                    Visible = true,
					CssClass = "CSS_Button"
				};
                Owner.m_choose.Click += new EventHandler(Owner.m_choose_Click);

                container.Controls.Add(Owner.m_choose);

                Owner.m_addPerson = new Button
                {
                    ID = "m_person",
                    Text = Resources.PolishResources.Add,
                    Visible = true,
					CssClass = "CSS_Button"
				};
                Owner.m_addPerson.Click += new EventHandler(Owner.m_addPerson_Click);

                container.Controls.Add(Owner.m_addPerson);

                Owner.m_edit = new Button
                {
                    ID = "m_edit",
                    Text = Resources.PolishResources.Edit,
                    Visible = true,
                    CssClass = "CSS_Button"
				};
                Owner.m_edit.Click += new EventHandler(Owner.m_edit_Click);

                container.Controls.Add(Owner.m_edit);
            }
        }
    }
    /// <summary>
    /// Property bag that PersonSearch keeps between requests: the search criteria, grid paging,
    /// sorting and selection, the mode flags, and the ids read from the navigation parameters.
    /// </summary>
    public class StateItemPerson : IPersistedState
    {
        public bool AddPersonVisible
        {
            get;
            set;
        }
        public bool ChooseVisible
        {
            get;
            set;
        }
        public string Login
        {
            get;
            set;
        }
        public string FirstName
        {
            get;
            set;
        }
        public string GridSelectedItem
        {
            get;
            set;
        }
        public int? HierarchyID
        {
            get;
            set;
        }
        public string LastName
        {
            get;
            set;
        }
        public bool Multiselect
        {
            get;
            set;
        }
        public int? PersonId
        {
            get;
            set;
        }
        public string PrimaryId
        {
            get;
            set;
        }
        public int? RecordPerPage
        {
            get;
            set;
        }
        public bool ResultPanelVisible
        {
            get;
            set;
        }
        public int SlaveUnitID
        {
            get;
            set;
        }
        public int? WorkPlaceHierarchyID
        {
            get;
            set;
        }
        public string SortByField
        {
            get;
            set;
        }
        /// <summary>
        /// null means no sort order has been recorded; LoadState then keeps the grid's own order.
        /// </summary>
        public bool? IsSortingAscending
        {
            get;
            set;
        }
        /// <summary>
        /// Starts at 1, so a new state asks for the first page; LoadState applies this value only
        /// when it is greater than 0.
        /// </summary>
        public int? CurrentPage
        {
            get;
            set;
        } = 1;
    }
}

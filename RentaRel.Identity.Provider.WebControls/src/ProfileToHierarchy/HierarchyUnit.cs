/*
 * Web control that shows the account and profile being edited, a unit tree for that profile's
 * application hierarchy, and buttons that save or remove the profile's unit binding through the
 * profile service. The constructor creates every child control and the message callbacks, OnInit
 * lays them out and wires the clicks, and InitControl fills the labels and tree on the first
 * request only. The profile Id lives in view state, so on postbacks both actions rely on it. The
 * service reports outcomes through domain events, which are turned into page messages only while a
 * bind or unbind call runs.
 */
using RentaRel.Framework;
using System;
using System.Security.Cryptography;
using System.Web;

using System.Web.UI;
using System.Web.UI.WebControls;
using RentaRel.Identity.Provider.WebControls.HierarchyTree;
using RentaRel.Identity.Provider.WebControls.ProfileToHierarchy.Resources;
using RentaRel.Framework.Web.WebControls;
using RentaRel.Identity.Provider.WebControls.Common;

using Vip.DomainModel.Events;
using ProfileToHierarchy.ServiceLayer.DataTransfer;
using ProfileToHierarchy.ServiceLayer.Interfaces;
using RentaRel.Framework.Web.Core.Navigation.QueryNavigator;

namespace RentaRel.Identity.Provider.WebControls.ProfileToHierarchy
{
    /// <summary>
    /// Shows the account and profile being edited and a unit tree, and attaches the profile to the
    /// chosen unit or detaches it.
    /// </summary>
    public class HierarchyUnit : ScriptedMessageControl
    {
        #region declarations
        StateItemAccount m_controlState;
        Button m_bind;
        Button m_unbind;
        Button m_back;

        UnitTreeView m_tree;

        Panel m_infoPanel;
        Label m_FirstName;
        Label m_LastName;
        Label m_PrimaryId;
        Label m_Profile;

        /// <summary>
        /// Public so a host can reach the layout; InitializeComponent fills it and appends it as
        /// the last child.
        /// </summary>
        public Table mainTable;

        /// <summary>
        /// These callbacks are registered with domain events only for the length of a save or
        /// unbind call.
        /// </summary>
        private readonly Action Error;
        private readonly Action ProfileUnitError;
        private readonly Action Success;
        #endregion

        /// <summary>
        /// Created on first read, so a caller never receives null.
        /// </summary>
        public StateItemAccount ControlState
        {
            get 
            {
                if (m_controlState == null)
                {
                    m_controlState = new StateItemAccount();
                }
                return m_controlState; 
            }                                                
            set { m_controlState = value; }
        }

        private static IProfileServices ProfileService
        {
            get { return ObjectBuilder.GetInstance<IProfileServices>(); }
        }

        public string TextBoxStyle 
        {
            get;
            set;
        }

        public string LabelStyle
        {
            get;
            set;
        }

        /// <summary>
        /// Read by InitializeComponent for all three buttons, so a new value must be set before
        /// OnInit to take effect.
        /// </summary>
        public string ButtonStyle
        {
            get;
            set;
        }

        /// <summary>
        /// Kept in view state so the edited profile survives postbacks; null means no profile was
        /// given or it did not parse.
        /// </summary>
        public Int32? EditedProfileID 
        {

            get
            {
                // A missing key gives null instead of a failed cast; a stored boxed Int32 unboxes
                // directly to Int32?.
                if (ViewState["PROFILE_ID"] == null)
                {
                    return null;
                }
                return (Int32?)ViewState["PROFILE_ID"];
            }
            set
            {
                ViewState["PROFILE_ID"] = value; 
            }
        }

        /// <summary>
        /// Null until set; kept in view state under its own key, the same way as EditedProfileID.
        /// </summary>
        public Int32? UnitID
        {

            get
            {
                if (ViewState["UNIT_ID"] == null)
                {
                    return null;
                }
                return (Int32?)ViewState["UNIT_ID"];
            }
            set
            {
                ViewState["UNIT_ID"] = value;
            }
        }  
        
        public HierarchyUnit()
            : base()
        {
            // Children are created in the constructor so the tree callbacks below can be wired
            // before OnInit builds the layout.
            m_tree = new UnitTreeView();
            m_bind = new Button();
            m_unbind = new Button();
            m_back = new Button();
            m_infoPanel = new Panel();
            m_FirstName = new Label();
            m_LastName = new Label();
            m_PrimaryId = new Label();
            m_Profile = new Label();
            mainTable = new Table();

            // A default, so the buttons get a CSS class even when the page sets no style.
            ButtonStyle = "CSS_Button";
            // A successful save is shown as information, while the two error callbacks below are
            // shown as warnings.
            Success = () =>
            {
                AddMessage(Resources.PolishResources.SaveSuccess, VALIDATOR_TYPE.VALIDATION_INFORMATION);
            };

            Error = () =>
            {
                AddMessage(Resources.PolishResources.ErrorOccured, VALIDATOR_TYPE.VALIDATION_WARNING);
            };

            ProfileUnitError = () =>
            {
                AddMessage(Resources.PolishResources.SetProfileUnitError, VALIDATOR_TYPE.VALIDATION_WARNING);
            };

            m_tree.SearchError = () =>
            {
                AddMessage(Resources.PolishResources.HierarchySearchError, VALIDATOR_TYPE.VALIDATION_WARNING);
            };

            // An empty tree or hierarchy is reported at error level, unlike a failed hierarchy
            // search, which is only a warning.
            m_tree.TreeEmpty = () =>
            {
                AddMessage(Resources.PolishResources.HierarchyTreeEmpty, VALIDATOR_TYPE.VALIDATION_ERROR);
            };

            m_tree.HierarchyEmpty = () =>
            {
                AddMessage(Resources.PolishResources.HierarchyEmpty, VALIDATOR_TYPE.VALIDATION_ERROR);
            };
        }
        
        /// <summary>
        /// Builds five rows in order: the info panel, the tree title, the tree, the unbind and
        /// choose buttons, and the back button. OnInit calls it once per request before any handler
        /// is attached.
        /// </summary>
        protected void InitializeComponent()
        {
            //  główna tabela
            mainTable.Width = new Unit(100, UnitType.Percentage);
            mainTable.Style[HtmlTextWriterStyle.TextAlign] = "left";
            mainTable.CellSpacing = 0;
            mainTable.CellPadding = 4;
            TableRow row = new TableRow();
            TableCell cell = new TableCell();
            m_infoPanel.ID = "m_infoPanel";
            m_infoPanel.Visible = true;
            m_infoPanel.Width = new Unit(100, UnitType.Percentage);
            m_infoPanel.Style[HtmlTextWriterStyle.TextAlign] = "left";

            Table table = new Table();
            table.Style[HtmlTextWriterStyle.TextAlign] = "left";
            table.CellSpacing = 0;
            table.CellPadding = 0;
            table.CssClass = "CSS_InfoTable";
            TableRow rowProfile = new TableRow();

            TableCell lastNameTitle = new TableCell();
            lastNameTitle.CssClass = "CSS_LabelInfo";
            lastNameTitle.Text = PolishResources.LastName + ": ";
            rowProfile.Cells.Add(lastNameTitle);

            TableCell cellTextBox = new TableCell();
            cellTextBox.CssClass = "CSS_TextInfo";
            m_LastName.ID = "m_LastName";
            cellTextBox.Controls.Add(m_LastName);
            rowProfile.Cells.Add(cellTextBox);

            TableCell firstNameTitle = new TableCell();
            firstNameTitle.CssClass = "CSS_LabelInfo";
            firstNameTitle.Text = PolishResources.FirstName + ": ";
            rowProfile.Cells.Add(firstNameTitle);

            cellTextBox = new TableCell();
            cellTextBox.CssClass = "CSS_TextInfo";
            m_FirstName.ID = "m_FirstName";
            cellTextBox.Controls.Add(m_FirstName);
            rowProfile.Cells.Add(cellTextBox);

            table.Rows.Add(rowProfile);

            rowProfile = new TableRow();
            TableCell primaryIdTitle = new TableCell();
            primaryIdTitle.CssClass = "CSS_LabelInfo";
            primaryIdTitle.Text = PolishResources.PrimaryIdentificator + ": ";
            rowProfile.Cells.Add(primaryIdTitle);

            cellTextBox = new TableCell();
            cellTextBox.CssClass = "CSS_TextInfo";
            m_PrimaryId.ID = "m_PrimaryId";
            cellTextBox.Controls.Add(m_PrimaryId);
            rowProfile.Cells.Add(cellTextBox);

            TableCell profileTitle = new TableCell();
            profileTitle.CssClass = "CSS_LabelInfo";
            profileTitle.Text = PolishResources.ProfilName + ": ";
            rowProfile.Cells.Add(profileTitle);

            cellTextBox = new TableCell();
            cellTextBox.CssClass = "CSS_TextInfo";
            m_Profile.ID = "m_Profile";
            cellTextBox.Controls.Add(m_Profile);
            rowProfile.Cells.Add(cellTextBox);

            table.Rows.Add(rowProfile);

            m_infoPanel.Controls.Add(table);

            cell.Controls.Add(m_infoPanel);
            row.Cells.Add(cell);
            mainTable.Rows.Add(row);

            //  tytuł
            row = new TableRow();
            cell = new TableCell();
            cell.CssClass = "CSS_LabelTitle";
            cell.Text = "&nbsp;" + PolishResources.UnitStructure;
            row.Cells.Add(cell);
            mainTable.Rows.Add(row);

            row = new TableRow();
            cell = new TableCell();
            m_tree.ID = "m_tree";
            m_tree.Visible = true;
            m_tree.TreeHeight = 250;

            cell.Width = new Unit(100, UnitType.Percentage);
            cell.Controls.Add(m_tree);
            row.Cells.Add(cell);
            mainTable.Rows.Add(row);
            
            row = new TableRow();
            cell = new TableCell();
            cell.Width = new Unit(100, UnitType.Percentage);
            cell.ColumnSpan = 4;
            cell.Style[HtmlTextWriterStyle.TextAlign] = "right";
            //Button bind profile to unit
            m_unbind.Text = PolishResources.Remove;
            m_unbind.CssClass = ButtonStyle;
            cell.Controls.Add(m_unbind);
            m_bind.Text = PolishResources.Choose;
            m_bind.CssClass = ButtonStyle;
            cell.Controls.Add(m_bind);
            row.Cells.Add(cell);
            mainTable.Rows.Add(row);

            row = new TableRow();
            cell = new TableCell();
            cell.Width = new Unit(100, UnitType.Percentage);
            cell.ColumnSpan = 4;
            cell.Style[HtmlTextWriterStyle.TextAlign] = "right";
            m_back.Text = PolishResources.Back;
            m_back.CssClass = ButtonStyle;
            cell.Controls.Add(m_back);
            row.Cells.Add(cell);

            mainTable.Rows.Add(row);

            Controls.AddAt(Controls.Count, mainTable);
        }
        
        /// <summary>
        /// Reads navigation arguments on the first request only; on postback the values come from
        /// view state.
        /// </summary>
        public override void InitControl(RentaRel.Framework.Web.Core.Navigation.QueryArgNavigation a_NavigationArg)
        {
            // The base call comes first, so it runs on postbacks too, before the early return
            // below.
            base.InitControl(a_NavigationArg);            

            if (Page.IsPostBack)
            {
                return;
            }
            // With no ProfileId key, EditedProfileID keeps its view-state value, which is null on
            // a first request, so both actions do nothing.
            if (a_NavigationArg.Params.ContainsKey("ProfileId"))
            {
                Int32 id;
                // A non-numeric ProfileId yields null, and then nothing below runs and the buttons
                // do nothing.
                EditedProfileID = Int32.TryParse(a_NavigationArg.Params["ProfileId"],out id) ? id : (Int32?)null;

                if (EditedProfileID != null) // edit profile
                {
                    // The tree hierarchy, the preselected unit and all four labels come from this
                    // one profile record.
                    ProfileDT profile = ProfileService.GetProfileById(EditedProfileID.Value);
                    
                    // The tree shows the unit hierarchy of the profile's application; an existing
                    // binding is preselected.
                    m_tree.HierarchyId = profile.Application.UnitHierarchy.Id;

                    // A profile with no binding, or a binding with no unit, leaves the tree with
                    // nothing selected.
                    if (profile.Profile2Unit != null && profile.Profile2Unit.Unit != null)
                    {
                        m_tree.SetSelectedUnit(profile.Profile2Unit.Unit.Id);
                    }

                    // These are set only on the first request; afterwards the label text is
                    // carried by the labels' own view state.
                    m_LastName.Text = profile.Account.Surname;
                    m_FirstName.Text = profile.Account.FirstName;
                    m_PrimaryId.Text = profile.Account.PrimaryId;
                    m_Profile.Text = profile.Name;
                }
            }
        }

        protected override void OnInit(EventArgs e)
        {
            base.OnInit(e);

            // Layout is built before the click handlers are attached, so the buttons exist when
            // wired.
            InitializeComponent();
            
            m_back.Click += new EventHandler(m_back_Click);
            m_bind.Click += new EventHandler(m_bind_Click);
            m_unbind.Click += new EventHandler(m_unbind_Click);
        }

        protected override void OnPreRender(EventArgs e)
        {
            base.OnPreRender(e);

            // Set at prerender so a value changed during the request still takes effect.
            m_back.Visible = !HiddenNavigationButton;
        }

        private void m_back_Click(object sender, EventArgs e)
        {
            // Goes back with empty navigation arguments, so no parameters reach the previous
            // screen.
            MovePrev(new RentaRel.Framework.Web.Core.Navigation.QueryArgNavigation());
        }

        #region public properties

        /// <summary>
        /// Gets or sets value that hidden navigation buttons to previous screen
        /// </summary>
        public Boolean HiddenNavigationButton 
        {
            get
            {
                // With no stored value the back button stays visible.
                if (ViewState["HiddenNavigationButton"] == null)
                {
                    return false;
                }
                return (Boolean)ViewState["HiddenNavigationButton"];
            }
            set
            {
                ViewState["HiddenNavigationButton"] = value;
            }
        }
        #endregion

        #region methods
        /// <summary>
        /// Adds an error message as a side effect when no unit is selected in the tree.
        /// </summary>
        private Boolean IsRowSelected()
        {
            // SelectedItem holds the selected unit's Id, or no value when nothing in the tree is
            // chosen.
            if (m_tree.SelectedItem.HasValue)
            {
                return true;
            }
            AddMessage(Resources.PolishResources.NoRowSelected, VALIDATOR_TYPE.VALIDATION_ERROR);
            return false;
        }
        #endregion

        #region User actions
        private void m_bind_Click(object sender, EventArgs e)
        {
            // A click with a selected unit but no parsed profile Id adds no message and does
            // nothing.
            if(IsRowSelected())
            {
                if (EditedProfileID != null)
                {
                    // Each using unregisters its handler on exit, so messages are only raised for
                    // this save.
                    using (DomainEvents.SetUnitProfileError.Register(ProfileUnitError))
                    using (DomainEvents.Error.Register(Error))
                    using (DomainEvents.ActionSuccess.Register(Success))
                    {
                        // Success or failure is not returned here; it arrives through the domain
                        // events registered just above.
                        ProfileService.SaveProfile2Unit(EditedProfileID.Value, m_tree.SelectedItem.Value);
                        // Reselects the unit so the tree reflects the saved binding.
                        m_tree.SetSelectedUnit(m_tree.SelectedItem.Value);
                    }                    
                }
            }
        }

        private void m_unbind_Click(object sender, EventArgs e)
        {
            // A tree selection is required even though the service call below takes only the
            // profile Id.
            if (IsRowSelected())
            {
                if (EditedProfileID != null)
                {
                    using (DomainEvents.SetUnitProfileError.Register(ProfileUnitError))
                    using (DomainEvents.Error.Register(Error))
                    using (DomainEvents.ActionSuccess.Register(Success))
                    {
                        // Only the profile Id is passed, so whatever unit is selected in the tree
                        // has no effect on which binding is removed.
                        ProfileService.UnbindProfile2Unit(EditedProfileID.Value);
                        // -1 clears the tree selection after unbinding.
                        m_tree.SetSelectedUnit(-1);
                    }
                }
            }
        }

        #endregion
    }
}

/*
 * Provides a web control that edits one attribute template belonging to an object type, and
 * handles both creating and updating it. InitControl reads the object type and attribute id from
 * the navigation arguments on the first request and keeps them in view state. The button handlers
 * call the attribute configuration service and set ReloadAttribute. OnPreRender then reloads the
 * attribute when needed, fills the form, rebuilds the type list and shows the type-specific rows
 * and the state buttons. Changing the type in the dropdown calls a registered client script that
 * refreshes the update panel, so the min, max and pattern rows are laid out again for the new
 * type.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Web.UI;
using System.Web.UI.WebControls;

using RentaRel.Framework;
using RentaRel.Framework.Web.Core.Navigation;
using RentaRel.Framework.Web.Core.Navigation.QueryNavigator;
using RentaRel.Framework.Web.WebControls;

using Attribute.DomainModel.Events;
using Attribute.ServiceLayer;
using Attribute.ServiceLayer.DataTransfer;
using Attribute.ServiceLayer.Interfaces;
using Attribute.ServiceLayer.Utils;

namespace RentaRel.Identity.Provider.WebControls.Attribute.Attribute
{
    public class AttributeEdit : AttributeModuleControl, IControlState<StateItemAttribute>
    {
        /// <summary>
        /// Each access asks ObjectBuilder for a service instance again; the class keeps no
        /// reference to it.
        /// </summary>
        private static IAttributeConfigurationServices AttributeConfigurationServices { get { return ObjectBuilder.GetInstance<IAttributeConfigurationServices>(); } }

        #region Private fields

        /// <summary>
        /// Created lazily by the ControlState getter, so readers never see null unless null is
        /// assigned through the setter.
        /// </summary>
        private StateItemAttribute m_controlState;
        private readonly TextBoxControl m_description;
        private readonly Button m_hide;
        private readonly TextBoxControl m_max;
        private readonly Label m_maxName;
        private readonly TextBoxControl m_min;
        private readonly Label m_minName;
        private readonly TextBoxControl m_name;
        /// <summary>
        /// Wraps the min, max and pattern rows. Refreshing it from the client redraws only these
        /// rows when the selected type changes.
        /// </summary>
        private readonly UpdatePanelControl m_panel;
        private readonly TextBoxControl m_pattern;
        private readonly Button m_prev;
        private readonly Label m_required;
        /// <summary>
        /// The three type-specific rows are kept as fields so BindData can switch their Visible
        /// flags on each render.
        /// </summary>
        private readonly TableRow m_rowMax;
        private readonly TableRow m_rowMin;
        private readonly TableRow m_rowPattern;
        private readonly Button m_save;
        private readonly Button m_setNotRequired;
        private readonly Button m_setRequired;
        private readonly Button m_show;
        private readonly DropDownListControl m_type;
        private readonly TextBoxControl m_typeDescription;
        private readonly TextBoxControl m_typeName;
        private readonly Label m_visibility;
        private readonly AttributeInfoTable m_attributeInfoTable;

        /// <summary>
        /// Not kept in view state and assigned only in OnPreRender. During click handlers, which
        /// run earlier in the postback, it is therefore still null.
        /// </summary>
        private AttributeTemplateDT m_currentAttribute;

        #endregion

        #region Properties

        /// <summary>
        /// Null means a new attribute is being created; a value means the form edits the existing
        /// attribute with that id.
        /// </summary>
        private int? AttributeId { get { return (int?)ViewState["AttributeId"]; } set { ViewState["AttributeId"] = value; } }

        /// <summary>
        /// Lazily creates an empty StateItemAttribute on first read.
        /// </summary>
        public StateItemAttribute ControlState
        {
            get
            {
                if (m_controlState == null)
                {
                    m_controlState = new StateItemAttribute();
                }
                return m_controlState;
            }
            set { m_controlState = value; }
        }

        /// <summary>
        /// Stored in view state as a Guid? and rebuilt on read by parsing its string form back into
        /// a Guid.
        /// </summary>
        private Guid? ObjectType
        {
            get
            {
                return (ViewState["ObjectType"] == null) ? null : (Guid?)new Guid(ViewState["ObjectType"].ToString());
            }
            set { ViewState["ObjectType"] = value; }
        }

        /// <summary>
        /// Set by InitControl and by every handler after its service call returns; OnPreRender
        /// reads it to decide whether to fetch the attribute again.
        /// </summary>
        private bool ReloadAttribute { get; set; }

        /// <summary>
        /// Both flags read false when no attribute is loaded. A brand-new attribute therefore
        /// starts optional and hidden.
        /// </summary>
        private bool IsAttributeRequired { get { return m_currentAttribute != null && m_currentAttribute.Required; } }

        private bool IsAttributeVisible { get { return m_currentAttribute != null && m_currentAttribute.Visible; } }

        #endregion

        #region Constructor

        /// <summary>
        /// Every child control is created here rather than in CreateChildControls. This lets OnInit
        /// attach click handlers to readonly fields before the control tree is built.
        /// </summary>
        public AttributeEdit()
            : base()
        {
            m_show = new Button();
            m_hide = new Button();
            m_setRequired = new Button();
            m_setNotRequired = new Button();
            m_prev = new Button();
            m_save = new Button();

            m_name = new TextBoxControl();
            m_description = new TextBoxControl();
            m_required = new Label();
            m_visibility = new Label();
            m_type = new DropDownListControl();
            m_typeName = new TextBoxControl();
            m_typeDescription = new TextBoxControl();
            m_min =  new TextBoxControl();
            m_max =  new TextBoxControl();
            m_pattern = new TextBoxControl();
            m_panel = new UpdatePanelControl();
            m_minName = new Label();
            m_maxName = new Label();
            m_rowMin = new TableRow();
            m_rowMax = new TableRow();
            m_rowPattern = new TableRow();
            m_attributeInfoTable = new AttributeInfoTable();
        }

        #endregion

        /// <summary>
        /// Stacks three full-width rows: the object info table, the main editing panel, and a
        /// right-aligned row holding the Back and Save buttons.
        /// </summary>
        protected override void CreateChildControls()
        {
            base.CreateChildControls();

            // create tables
            var mainTable = new Table();
            var row = new TableRow();
            var cell = new TableCell();

            // add info table
            mainTable.Width = new Unit(100, UnitType.Percentage);
            mainTable.Rows.Add(row);
            row.Cells.Add(cell);
            cell.Controls.Add(m_attributeInfoTable.AttributeInfo);

            // update panel with the all data
            row = new TableRow();
            cell = new TableCell();
            mainTable.Rows.Add(row);
            row.Cells.Add(cell);
            cell.Controls.Add(CreateMainPanel());

            // create buttons
            row = new TableRow();
            cell = new TableCell();
            mainTable.Rows.Add(row);
            row.Cells.Add(cell);
            cell.Style[HtmlTextWriterStyle.TextAlign] = "right";
            cell.Controls.Add(CreateButtonsPanel());

            Controls.Add(mainTable);
        }

        #region Overrides of ModuleControl

        /// <summary>
        /// Runs the parsing only on the first request. On postbacks the object type and id already
        /// sit in view state.
        /// </summary>
        public override void InitControl(QueryArgNavigation a_navigationArg)
        {
            base.InitControl(a_navigationArg);

            if (Page.IsPostBack)
            {
                return;
            }

            if (a_navigationArg.Params.ContainsKey("ObjectType"))
            {
                try
                {
                    ObjectType = new Guid(a_navigationArg.Params["ObjectType"]);

                    int total;
                    // Asks for a single row (start 0, count 1) of attribute objects for this type,
                    // only to show the object type and its description in the info table.
                    var firstOrDefault = AttributeConfigurationServices.GetAttributeObjects(ObjectType, null, 0, 1, null, null, out total).FirstOrDefault();
                    
                    if (firstOrDefault != null) 
                    {
                        m_attributeInfoTable.ObjectType.Text = firstOrDefault.ObjectType.ToString();
                        m_attributeInfoTable.ObjectName.Text = firstOrDefault.Description;
                    }
                }
                catch (ArgumentNullException)
                {
                    // new Guid throws this when the parameter text is null. Clearing the value
                    // keeps OnPreRender from loading anything.
                    ObjectType = null;
                }
                catch (FormatException)
                {
                    // Malformed Guid text, such as "abc", ends up here with the same result as a
                    // missing type.
                    ObjectType = null;
                }
            }

            if (a_navigationArg.Params.ContainsKey("Id"))
            {
                int id;

                // An id that cannot be parsed, such as "x1", leaves AttributeId null, and the form
                // then behaves as if it were creating a new attribute.
                AttributeId = int.TryParse(a_navigationArg.Params["Id"], out id)
                    ? id
                    : (int?)null;
            }

            // Forces the first render to load the attribute from the service.
            ReloadAttribute = true;
        }

        protected override void OnInit(EventArgs e)
        {
            base.OnInit(e);

            m_show.Click += m_show_Click;
            m_hide.Click += m_hide_Click;
            m_setRequired.Click += m_setRequired_Click;
            m_setNotRequired.Click += m_setNotRequired_Click;
            m_prev.Click += m_prev_Click;
            m_save.Click += m_save_Click;
        }

        protected override void OnPreRender(EventArgs e)
        {
            base.OnPreRender(e);

            // ReloadAttribute is not kept in view state, so it is true only when InitControl ran
            // on the first request or a click handler set it during this postback; otherwise
            // FillForm leaves the form with the values posted back by the browser.
            if (ReloadAttribute)
            {
                // Loading needs both keys. With only an object type, the form stays empty for a
                // new attribute.
                if (ObjectType.HasValue)
                {
                    m_attributeInfoTable.ObjectType.Text = ObjectType.ToString();

                    if (AttributeId.HasValue)
                    {
                        int total;
                        m_currentAttribute = GetAttributes(out total);
                    }
                }
            }

            // FillForm must run before BindData, because FillForm sets the dropdown's selected
            // value and BindData uses that value to choose which rows to show.
            FillForm();
            BindData();
            // On postbacks without a reload, the attribute is fetched only after FillForm, so the
            // posted text stays in the boxes while the buttons still reflect the stored required
            // and visible flags.
            if (m_currentAttribute == null && ObjectType.HasValue && AttributeId.HasValue)
            {
                int total;
                m_currentAttribute = GetAttributes(out total);
            }
            SetButtonsVisibility();
            RegisterChangeTypeOptions();
        }

        #endregion

        #region Event handlers

        /// <summary>
        /// Hides the stored attribute. The success message appears only if the service raises the
        /// success event inside the using block.
        /// </summary>
        private void m_hide_Click(object sender, EventArgs e)
        {
            using (RegisterSuccess(Resources.PolishResources.AttributeHide))
            {
                using (RegisterError())
                {
                    AttributeConfigurationServices.HideAttribute(AttributeId.Value);
                    ReloadAttribute = true;
                }
            }
        }

        private void m_prev_Click(object sender, EventArgs e)
        {
            MovePrev(null);
        }

        /// <summary>
        /// Validation runs first and adds its own messages. A missing object type then stops the
        /// save without any message.
        /// </summary>
        private void m_save_Click(object sender, EventArgs e)
        {
            if (!ValidateAttribute())
            {
                return;
            }

            if (!ObjectType.HasValue)
            {
                return;
            }

            // Three event registrations are nested around the service call: success,
            // name-not-unique and general error. Whichever domain event the service raises adds
            // its message for this request.
            using (RegisterSuccess(Resources.PolishResources.SaveCompleted))
            {
                using (Register(global::Attribute.DomainModel.Events.DomainEvents.AttributeNameNotUnique,
                    Resources.PolishResources.AttributeNameNotUnique, VALIDATOR_TYPE.ERROR))
                {
                    using (RegisterError())
                    {
                        // No id means a new attribute. In that case the selected dropdown value is
                        // parsed into the type enum, which is sent only on creation.
                        if (!AttributeId.HasValue)
                        {
                            var type = (AttributeTypeFactory.Type)Enum.Parse(typeof(AttributeTypeFactory.Type), m_type.SelectedValue);

                            // Because m_currentAttribute is null at this point in the postback,
                            // IsAttributeVisible and IsAttributeRequired both pass false.
                            // Descriptions are cut to 255 characters before sending.
                            var at = AttributeConfigurationServices.AddAttribute(ObjectType.Value, m_name.Text, TruncateToMaxLength(m_description.Text), IsAttributeVisible, IsAttributeRequired, type, m_typeName.Text,
                                TruncateToMaxLength(m_typeDescription.Text), m_max.Text, m_min.Text, m_pattern.Text);

                            if (at != null)
                            {
                                // Keeping the new id in view state turns later saves on this page
                                // into updates, and makes the state buttons appear.
                                AttributeId = at.Id;
                            }
                        }
                        else
                        {
                            // The update sends no type, which matches FillForm disabling the
                            // dropdown once a stored attribute has a type.
                            AttributeConfigurationServices.UpdateAttribute(AttributeId.Value, m_name.Text, TruncateToMaxLength(m_description.Text), m_typeName.Text,
                            TruncateToMaxLength(m_typeDescription.Text), m_max.Text, m_min.Text, m_pattern.Text);
                        }
                        // Set only after the service call returns, so the next render shows the
                        // saved values.
                        ReloadAttribute = true;
                    }
                }
            }
        }

        /// <summary>
        /// Marks the attribute optional. The button is only visible when the attribute is loaded
        /// and currently required.
        /// </summary>
        private void m_setNotRequired_Click(object sender, EventArgs e)
        {
            using (RegisterSuccess(Resources.PolishResources.AttributeSetNotRequired))
            {
                using (RegisterError())
                {
                    AttributeConfigurationServices.SetNotRequiredAttribute(AttributeId.Value);
                    ReloadAttribute = true;
                }
            }
        }

        /// <summary>
        /// Marks the attribute required. The button is only visible when the attribute is loaded
        /// and currently optional.
        /// </summary>
        private void m_setRequired_Click(object sender, EventArgs e)
        {
            using (RegisterSuccess(Resources.PolishResources.AttributeSetRequired))
            {
                using (RegisterError())
                {
                    AttributeConfigurationServices.SetRequiredAttribute(AttributeId.Value);
                    ReloadAttribute = true;
                }
            }
        }

        /// <summary>
        /// Makes the attribute visible. The button is only visible when the attribute is loaded and
        /// currently hidden.
        /// </summary>
        private void m_show_Click(object sender, EventArgs e)
        {
            using (RegisterSuccess(Resources.PolishResources.AttributeShow))
            {
                using (RegisterError())
                {
                    AttributeConfigurationServices.ShowAttribute(AttributeId.Value);
                    ReloadAttribute = true;
                }
            }
        }

        #endregion

        #region UI helpers

        /// <summary>
        /// Puts all given buttons in a single right-aligned cell spanning two columns, so they line
        /// up under both the label and the input columns.
        /// </summary>
        private static TableRow CreateButtonRow(IList<Button> a_controls)
        {
            var row = new TableRow();
            var cell = new TableCell();
            row.Cells.Add(cell);

            foreach (var control in a_controls)
            {
                cell.Controls.Add(control);
            }

            cell.Style[HtmlTextWriterStyle.TextAlign] = "right";
            cell.ColumnSpan = 2;

            return row;
        }

        /// <summary>
        /// Builds the Back and Save buttons only. The four state buttons are placed inside the main
        /// panel instead.
        /// </summary>
        private Panel CreateButtonsPanel()
        {
            // Main panel
            var panel = new Panel();

            // Prev button
            m_prev.Text = Resources.PolishResources.Back;
            m_prev.CssClass = CssButton;
            panel.Controls.Add(m_prev);

            // Save button
            m_save.Text = Resources.PolishResources.Save;
            m_save.CssClass = CssButton;
            panel.Controls.Add(m_save);

            return panel;
        }

        /// <summary>
        /// Configures the four state buttons here, but they are added to the table last through
        /// CreateButtonRow. The rows appear in order: title, name, description, type name, type,
        /// type description, visibility, required, then the type-specific update panel and the
        /// buttons.
        /// </summary>
        private Panel CreateMainPanel()
        {
            // Main panel
            var panel = new Panel();
            var table = new Table();
            table.Width = new Unit(100, UnitType.Percentage);
            panel.Controls.Add(table);

            // Buttons

            // SetNotRequired button
            m_setNotRequired.Text = Resources.PolishResources.Optional;
            m_setNotRequired.CssClass = CssButton;

            // SetRequired button
            m_setRequired.Text = Resources.PolishResources.Obligatory;
            m_setRequired.CssClass = CssButton;

            // Show button
            m_show.Text = Resources.PolishResources.Show;
            m_show.CssClass = CssButton;

            // Hide button
            m_hide.Text = Resources.PolishResources.Hide;
            m_hide.CssClass = CssButton;

            // ReadOnly controls
            m_visibility.Enabled = false;
            m_required.Enabled = false;

            // Editable controls.

            // name control
            m_name.MaxLength = 64;
            m_name.Width = Unit.Percentage(100);
            m_name.CssClass = CssTextBox;

            // description control
            m_description.Height = 50;
            m_description.Width = Unit.Percentage(100);
            m_description.CssClass = CssTextBox;
            m_description.TextMode = TextBoxMode.MultiLine;
            m_description.MaxLength = 256;
            m_description.Wrap = true;

            // type name control
            m_typeName.MaxLength = 64;
            m_typeName.Width = Unit.Percentage(100);
            m_typeName.CssClass = CssTextBox;

            // type description control
            m_typeDescription.Height = 50;
            m_typeDescription.Width = Unit.Percentage(100);
            m_typeDescription.CssClass = CssTextBox;
            m_typeDescription.TextMode = TextBoxMode.MultiLine;
            m_typeDescription.MaxLength = 256;
            m_typeDescription.Wrap = true;

            // Creating rows
            table.Rows.Add(CreateRow(Resources.PolishResources.Attribute, CssTitle, 100, 2));
            // Passing true to GetDescriptionText marks the label with an asterisk, and the
            // required label style is used for fields that ValidateAttribute insists on.
            table.Rows.Add(CreateRow(GetDescriptionText(Resources.PolishResources.AttributeName, true), CssLabelReq, 30, m_name, CssLabel, 70));
            table.Rows.Add(CreateRow(GetDescriptionText(Resources.PolishResources.AttributeDescription), CssLabel, 30, m_description, CssLabel, 70));
            table.Rows.Add(CreateRow(GetDescriptionText(Resources.PolishResources.AttributeTypeName, true), CssLabelReq, 30, m_typeName, CssLabel, 70));
            table.Rows.Add(CreateRow(GetDescriptionText(Resources.PolishResources.AttributeType), CssLabel, 30, m_type, CssLabel, 70));
            table.Rows.Add(CreateRow(GetDescriptionText(Resources.PolishResources.AttributeTypeDescription), CssLabel, 30, m_typeDescription, CssLabel, 70));
            table.Rows.Add(CreateRow(GetDescriptionText(Resources.PolishResources.AttributeVisibility), CssLabel, 30, m_visibility, CssLabel, 70));
            table.Rows.Add(CreateRow(GetDescriptionText(Resources.PolishResources.AttributeRequired), CssLabel, 30, m_required, CssLabel, 70));
            table.Rows.Add(CreateUpdatePanel());
            table.Rows.Add(CreateButtonRow(new List<Button>() { m_setRequired, m_setNotRequired, m_show, m_hide}));

            return panel;
        }

        /// <summary>
        /// Returns a row whose single two-column cell holds the update panel. The panel contains a
        /// nested table with the min, max and pattern rows.
        /// </summary>
        private TableRow CreateUpdatePanel()
        {
            var row = new TableRow();
            var cell = new TableCell();
            var table = new Table();
            table.Width = new Unit(100, UnitType.Percentage);
            cell.ColumnSpan = 2;
            row.Cells.Add(cell);

            cell.Controls.Add(m_panel);
            m_panel.Controls.Add(table);

            table.Rows.Add(m_rowMin);
            m_rowMin.Cells.Add(CreateCell(m_minName, CssLabel, 30));
            m_rowMin.Cells.Add(CreateCell(m_min, CssLabel, 70));
            m_min.CssClass = CssTextBox;

            table.Rows.Add(m_rowMax);
            m_rowMax.Cells.Add(CreateCell(m_maxName, CssLabel, 30));
            m_rowMax.Cells.Add(CreateCell(m_max, CssLabel, 70));
            m_max.CssClass = CssTextBox;

            table.Rows.Add(m_rowPattern);
            // Unlike min and max, the pattern label text is fixed here, because its wording never
            // depends on the type.
            m_rowPattern.Cells.Add(CreateCell(GetDescriptionText(Resources.PolishResources.Pattern), CssLabel, 30));
            m_rowPattern.Cells.Add(CreateCell(m_pattern, CssLabel, 70));
            m_pattern.CssClass = CssTextBox;
            // Points the dropdown's client change handler at the function that
            // RegisterChangeTypeOptions emits.
            m_type.OnChangeClient = "ChangeTypeOptions";

            return row;
        }

        /// <summary>
        /// Subscribes a callback that adds the given message with the given severity when the
        /// domain event fires. The returned handle is meant to be disposed at the end of a using
        /// block.
        /// </summary>
        private IDisposable Register(DomainModelEvents.DomainEvent dEvent, string message, VALIDATOR_TYPE type)
        {
            return dEvent.Register(() => AddMessage(message, type));
        }

        private IDisposable RegisterError()
        {
            return Register(global::Attribute.DomainModel.Events.DomainEvents.Error, Resources.PolishResources.ErrorOccured, VALIDATOR_TYPE.ERROR);
        }

        private IDisposable RegisterSuccess(string message)
        {
            return Register(global::Attribute.DomainModel.Events.DomainEvents.ActionSuccess, message, VALIDATOR_TYPE.SUCCESS);
        }

        #endregion

        #region MVP helpers

        /// <summary>
        /// Both ObjectType and AttributeId must have values, which every caller checks first.
        /// Returns the first match, or null when the service finds none.
        /// </summary>
        private AttributeTemplateDT GetAttributes(out int total)
        {
            return AttributeConfigurationServices.GetAttributes(ObjectType.Value, AttributeId.Value, null, null, null, null, out total).FirstOrDefault();
        }

        #endregion

        #region UI Logic

        /// <summary>
        /// The current selection is captured before the options are added and restored afterwards,
        /// so the choice survives the rebuild on every render.
        /// </summary>
        private void BindData()
        {
            var selected = m_type.SelectedValue;

            m_type.AddOptionDefault(FromTypeEnum(AttributeTypeFactory.Type.Bool), Resources.PolishResources.BooleanType);
            m_type.AddOption(FromTypeEnum(AttributeTypeFactory.Type.Int), Resources.PolishResources.IntType);
            m_type.AddOption(FromTypeEnum(AttributeTypeFactory.Type.Decimal), Resources.PolishResources.DecimalType);
            m_type.AddOption(FromTypeEnum(AttributeTypeFactory.Type.String), Resources.PolishResources.StringType);
            m_type.AddOption(FromTypeEnum(AttributeTypeFactory.Type.Choice), Resources.PolishResources.ChoiceType);

            m_type.SelectedValue = selected;

            // With nothing selected, the rows match a numeric type: min and max are shown as value
            // bounds and the pattern is hidden.
            if (string.IsNullOrEmpty(selected))
            {
                m_rowMax.Visible = m_rowMin.Visible = true;
                m_rowPattern.Visible = false;
                m_minName.Text = GetDescriptionText(Resources.PolishResources.MinValue);
                m_maxName.Text = GetDescriptionText(Resources.PolishResources.MaxValue);
                return;
            }

            // Worked cases: String shows min, max and pattern, with length labels; Int and Decimal
            // show min and max with value labels; Bool shows none of the three rows; Choice shows
            // only the pattern row.
            var type = FromString(selected);

            m_rowMax.Visible = m_rowMin.Visible = type != AttributeTypeFactory.Type.Bool && type != AttributeTypeFactory.Type.Choice;
            m_rowPattern.Visible = type == AttributeTypeFactory.Type.String || type == AttributeTypeFactory.Type.Choice;

            if (type == AttributeTypeFactory.Type.String)
            {
                m_minName.Text = GetDescriptionText(Resources.PolishResources.MinLength);
                m_maxName.Text = GetDescriptionText(Resources.PolishResources.MaxLength);
                return;
            }

            // Choice hides min and max, so their labels are left unchanged.
            if (type == AttributeTypeFactory.Type.Choice)
            {
                return;
            }

            m_minName.Text = GetDescriptionText(Resources.PolishResources.MinValue);
            m_maxName.Text = GetDescriptionText(Resources.PolishResources.MaxValue);
        }

        /// <summary>
        /// Emits a script block defining ChangeTypeOptions, which calls the update panel's client
        /// refresh method. The dropdown change then posts back, and BindData lays the rows out
        /// again for the new type.
        /// </summary>
        private void RegisterChangeTypeOptions()
        {
            var rawScript = new StringBuilder();

            rawScript.Append("<script>");
            rawScript.Append("function ChangeTypeOptions()");
            rawScript.Append("{");
            rawScript.AppendFormat("{0};", m_panel.ClientRefreshMethod);
            rawScript.Append("}");
            rawScript.Append("</script>");

            // The registered key is checked first, so a second render or another instance on the
            // same page does not add the block twice.
            if (!Page.ClientScript.IsClientScriptBlockRegistered("ChangeTypeOptions"))
            {
                Page.ClientScript.RegisterClientScriptBlock(GetType(), "ChangeTypeOptions", rawScript.ToString());
            }
        }

        /// <summary>
        /// Every state button needs an id. Example: for a loaded attribute with Required true and
        /// Visible false, only "optional" and "show" appear. For a new attribute, all four are
        /// hidden.
        /// </summary>
        private void SetButtonsVisibility()
        {
            m_setRequired.Visible = !IsAttributeRequired && AttributeId.HasValue;
            m_setNotRequired.Visible = IsAttributeRequired && AttributeId.HasValue;
            m_show.Visible = !IsAttributeVisible && AttributeId.HasValue;
            m_hide.Visible = IsAttributeVisible && AttributeId.HasValue;
        }

        /// <summary>
        /// Without a loaded attribute, the controls keep whatever the browser posted back. An
        /// attribute with no type fills only the shared fields and the flag labels.
        /// </summary>
        private void FillForm()
        {
            if (m_currentAttribute == null)
            {
                return;
            }

            m_attributeInfoTable.ObjectName.Text = m_currentAttribute.ObjectType.Description;
            ApplyBooleanToLabel(m_visibility, m_currentAttribute.Visible);
            ApplyBooleanToLabel(m_required, m_currentAttribute.Required);
            m_name.Text = m_currentAttribute.Name;
            m_description.Text = m_currentAttribute.Description;

            if (m_currentAttribute.Type == null)
            {
                return;
            }

            // The stored type is mapped to the enum and then to its name to select the option.
            // Disabling the dropdown stops the type from changing on an existing attribute.
            m_type.SelectedValue = FromTypeEnum(FromAttributeTypeDTToEnum(m_currentAttribute.Type));
            m_type.Enabled = false;

            m_typeName.Text = m_currentAttribute.Type.TypeName;
            m_typeDescription.Text = m_currentAttribute.Type.Description;

            m_max.Text = m_currentAttribute.Type.Max != null ? m_currentAttribute.Type.Max.ToString() : string.Empty;
            m_min.Text = m_currentAttribute.Type.Min != null ? m_currentAttribute.Type.Min.ToString() : string.Empty;
            
            // The pattern box has two uses: for Choice types it shows the choice values, and for
            // every other type it shows the pattern.
            var attributeType = FromString(m_type.SelectedValue);

            if (attributeType == AttributeTypeFactory.Type.Choice)
            {
                m_pattern.Text = m_currentAttribute.Type.ChoiceValues;
            }
            else
            {
                m_pattern.Text = m_currentAttribute.Type.Pattern;
            }

            // Once a choice attribute has stored values, they are shown read-only.
            if (attributeType == AttributeTypeFactory.Type.Choice && !string.IsNullOrEmpty(m_currentAttribute.Type.ChoiceValues))
            {
                m_pattern.Enabled = false;
            }
        }

        /// <summary>
        /// Runs every check without stopping early, so a single save can report several errors at
        /// once.
        /// </summary>
        private bool ValidateAttribute()
        {
            var ok = true;

            if (string.IsNullOrEmpty(m_name.Text))
            {
                ok = false;
                AddMessage(Resources.PolishResources.IncorrectName, VALIDATOR_TYPE.ERROR);
            }
            if (string.IsNullOrEmpty(m_typeName.Text))
            {
                ok = false;
                AddMessage(Resources.PolishResources.IncorrectTypeName, VALIDATOR_TYPE.ERROR);
            }
            // The choice-values requirement applies only when creating. The id test comes first,
            // so FromString is not reached on updates.
            if (!AttributeId.HasValue && FromString(m_type.SelectedValue) == AttributeTypeFactory.Type.Choice && string.IsNullOrEmpty(m_pattern.Text))
            {
                ok = false;
                AddMessage(Resources.PolishResources.IncorrectPattern, VALIDATOR_TYPE.ERROR);
            }

            return ok;
        }

        #endregion UI Logic

        #region Conversion helpers

        /// <summary>
        /// Example: a 300-character text keeps its first 255 characters; shorter text is returned
        /// unchanged.
        /// </summary>
        private static string TruncateToMaxLength(string text)
        {
            return text.Length <= 255 ? text : text.Substring(0, 255);
        }

        /// <summary>
        /// Example: "Name" with requiredField true becomes "Name* :"; with false it becomes
        /// "Name:".
        /// </summary>
        private static string GetDescriptionText(string description, bool requiredField)
        {
            if (requiredField)
            {
                description += "* ";
            }

            return description + ":";
        }

        private static string GetDescriptionText(string description)
        {
            return GetDescriptionText(description, false);
        }

        /// <summary>
        /// Shows a yes or no resource text and switches the CSS class between CSS_YES and CSS_NO to
        /// match.
        /// </summary>
        private static void ApplyBooleanToLabel(Label label, bool value)
        {
            label.Text = value ? Resources.PolishResources.Yes : Resources.PolishResources.No;
            label.CssClass = value ? "CSS_YES" : "CSS_NO";
        }

        /// <summary>
        /// The flags are checked in a fixed order and the first true one wins. A type with none of
        /// them set throws ArgumentException.
        /// </summary>
        private static AttributeTypeFactory.Type FromAttributeTypeDTToEnum(AttributeTypeDT type)
        {
            if (type.IsBool)
            {
                return AttributeTypeFactory.Type.Bool;
            }
            if (type.IsInt)
            {
                return AttributeTypeFactory.Type.Int;
            }
            if (type.IsString)
            {
                return AttributeTypeFactory.Type.String;
            }
            if (type.IsDecimal)
            {
                return AttributeTypeFactory.Type.Decimal;
            }
            if (type.IsChoice)
            {
                return AttributeTypeFactory.Type.Choice;
            }

            throw new ArgumentException("Invalid type value. Cannot convert to enum.");
        }

        /// <summary>
        /// Returns the enum member name, which is also the dropdown option value that FromString
        /// parses back.
        /// </summary>
        private static string FromTypeEnum(AttributeTypeFactory.Type typeEnum)
        {
            return typeEnum.ToString();
        }

        /// <summary>
        /// Enum.Parse throws on empty or unknown text. BindData therefore tests for an empty
        /// selection before calling it.
        /// </summary>
        private static AttributeTypeFactory.Type FromString(string typeString)
        {
            return (AttributeTypeFactory.Type)Enum.Parse(typeof(AttributeTypeFactory.Type), typeString);
        }

        #endregion
    }
}

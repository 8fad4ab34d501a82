/*
 * Renders editors for the attributes of one object, identified by ObjectType and ObjectId, laid
 * out by a serialized Layout, and sends the edited values to the attribute service for saving,
 * validation or deletion. CreateChildControls loads the attribute templates and the layout. It
 * builds nested tables: one row per layout element, one cell per column, and one label-and-editor
 * row per attribute, with each editor's ID set to the attribute name. Save and Validation build a
 * name-to-value map by looking up each name from the ViewState-cached template dictionary among
 * this control's children and reading the editor's value. Errors returned by the service become
 * one HTML message on the host BasePage.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using Attribute.DomainModel;
using Attribute.DomainModel.Events;
using Attribute.ServiceLayer;
using Attribute.ServiceLayer.DataTransfer;
using Attribute.ServiceLayer.Interfaces;
using Attribute.ServiceLayer.Utils;
using Attribute.ServiceLayer.Utils.Designer;
using DomainModelEvents;
using RentaRel.Framework;
using RentaRel.Framework.Web;
using RentaRel.Framework.Web.WebControls;
using RentaRel.Identity.Provider.WebControls.Attribute.AttributeConfiguration;
using RentaRel.Identity.Provider.WebControls.Attribute.Resources;
using RentaRel.Identity.Provider.WebControls.Common;

namespace RentaRel.Identity.Provider.WebControls.Attribute
{
    /// <summary>
    /// Lista atrybutów
    /// </summary>
    public class AttributesList : ScriptedMessageControl, IAttributeControl
    {
        /// <summary>
        /// ViewState key under which AttributesTemplates keeps the attribute name to value
        /// dictionary across postbacks.
        /// </summary>
        private const string ATTRIBUTE_TEMPLATES = "ATTRIBUTE_TEMPLATES";

        /// <summary>
        /// Outer table; every layout element and the save button become rows of it, so it must
        /// exist before CreateElement or AddSaveButton runs.
        /// </summary>
        private Table m_userTable;

        /// <summary>
        /// Backing field for Service, filled on first use.
        /// </summary>
        private IAttributeServices m_Service;

        /// <summary>
        /// Konstruktor
        /// </summary>
        public AttributesList()
        {
            // The button is only added while child controls are built, so changing this property
            // afterwards has no effect on the current render.
            IsSaveButtonVisible = true;
        }

        /// <summary>
        /// Serwis atrybutów
        /// </summary>
        private IAttributeServices Service
        {
            // Resolved once per control instance through ObjectBuilder and reused for every later
            // call.
            get { return m_Service ?? (m_Service = ObjectBuilder.GetInstance<IAttributeServices>()); }
        }

        /// <summary>
        /// Nazwy i wartości atrybutów przechowywane w ViewState
        /// </summary>
        private Dictionary<string, string> AttributesTemplates
        {
            get
            {
                // Filled only when ViewState has no entry, so on later postbacks the saved
                // dictionary is used and the names read back stay those loaded the first time.
                if (ViewState[ATTRIBUTE_TEMPLATES] == null)
                {
                    var templates = new Dictionary<string, string>();
                    // Same query as CreateChildControls; an attribute without an Item is stored
                    // with an empty string.
                    foreach (var template in Service.GetAttributes(ObjectType, ObjectId.ToString(), true, null))
                    {
                        // Dictionary.Add throws if two templates share a Name.
                        templates.Add(template.Name, template.Item != null ? template.Item.Value : string.Empty);
                    }
                    ViewState[ATTRIBUTE_TEMPLATES] = templates;
                }
                return ViewState[ATTRIBUTE_TEMPLATES] as Dictionary<string, string>;
            }
        }

        /// <summary>
        /// Tworzenie kontrolek podrzędnych
        /// </summary>
        protected override void CreateChildControls()
        {
            base.CreateChildControls();
            m_userTable = new Table();
            m_userTable.Width = new Unit(100d, UnitType.Percentage);

            // Templates carry each attribute's name, type, required flag and current Item value,
            // all used by CreateAttribute.
            var attributes = Service.GetAttributes(ObjectType, ObjectId.ToString(), true, null);
            var attributesLayout = Service.GetAttributesLayout(ObjectType);
            Layout layout;
            // The layout is used only when it exists, has a body and deserializes; otherwise the
            // outer table is added empty and no save button appears.
            if (attributesLayout != null && !string.IsNullOrEmpty(attributesLayout.Body) && Serializer.TryDeserialize<Layout>(attributesLayout.Body, out layout))
            {
                CreateInternalWithDefinedLayout(attributes, layout);
            }
            Controls.Add(m_userTable);
        }

        /// <summary>
        /// Obsługa kliknięcia przycisku 'Zapisz'
        /// </summary>
        private void SaveButtonClick(object sender, EventArgs e)
        {
            // A callback is registered on ActionSuccess for the span of the using block, so a
            // success event raised while Save runs adds the info message; error results are
            // reported by Save itself.
            using (DomainEvents.ActionSuccess.Register(() => AddMessage(PolishResources.SaveCompleted, VALIDATOR_TYPE.Info)))
            {
                Save();
            }
        }

        /// <summary>
        /// Typ obiektu do którego dodajemy atrybut
        /// </summary>
        public Guid ObjectType { get; set; }

        /// <summary>
        /// Identifikator obiektu do którego atrybuty przelicamy
        /// </summary>
        public int ObjectId { get; set; }

        /// <summary>
        /// Property czy ma być dostępny przewisk 'Zapisz'
        /// </summary>
        public bool IsSaveButtonVisible { get; set; }

        /// <summary>
        /// Mtoda służące do zapisywania zawartości kontrolki
        /// </summary>
        public bool Save()
        {
            // ObjectId must be positive; otherwise an error message is added and nothing is sent
            // to the service.
            var success = CheckIfInitialStateIsCorrect();
            if (success)
            {
                //wywołanie dodawania lub modyfikowania obiektów
                var results = Service.UpdateAttributesItem(ObjectType, ObjectId.ToString(), GetAttributesMap());
                // A non-empty result, keyed by attribute name with a DomainEvent per failure,
                // becomes one error message and makes Save return false.
                if (results.Count > 0)
                {
                    var message = PrepareMessage(PolishResources.SaveError, results);
                    AddMessage(message, VALIDATOR_TYPE.Error);
                    success = false;
                }
            }
            return success;
        }

        /// <summary>
        /// Metoda służąca do walidowania zawartości kontrolki
        /// </summary>
        public bool Validation()
        {
            // Unlike Save, no ObjectId check is made; only ObjectType and the current values are
            // sent.
            var results = Service.ValidationAttributesItem(ObjectType, GetAttributesMap());
            if (results.Count > 0)
            {
                var message = PrepareMessage(PolishResources.SaveError, results);
                AddMessage(message, VALIDATOR_TYPE.Error);
                return false;
            }

            return true;
        }

        /// <summary>
        /// Metoda służąca do usuwania atrybutów dla danego obiektu
        /// </summary>
        public void RemoveAttributes()
        {
            var success = CheckIfInitialStateIsCorrect();
            if (success)
            {
                //wywołanie kasowania atrybutów bieżącego obiektu
                Service.DeleteAttributes_WCF(ObjectType, ObjectId.ToString());
            }
        }

        /// <summary>
        /// Metoda inicjalizująca kontrolkę
        /// </summary>
        public void Initialize()
        {
        }

        /// <summary>
        /// Dodawanie wiadomości do strony nadrzędnej
        /// </summary>
        /// <param name="a_message">wiadomość</param>
        /// <param name="a_type">typ</param>
        protected void AddMessage(string a_message, VALIDATOR_TYPE a_type)
        {
            // When the host page is not a BasePage the message is dropped without any error.
            var basePage = Page as BasePage;
            if (basePage == null)
            {
                return;
            }

            switch (a_type)
            {
                case VALIDATOR_TYPE.Error:
                    basePage.AddErrorMessage(a_message);
                    break;

                case VALIDATOR_TYPE.Warning:
                    basePage.AddWarningMessage(a_message);
                    break;

                case VALIDATOR_TYPE.Info:
                    basePage.AddInfoMessage(a_message);
                    break;

                default:
                    // Any VALIDATOR_TYPE value other than the three handled throws.
                    throw new ArgumentOutOfRangeException("a_type", a_type, null);
            }
        }

        /// <summary>
        /// Metoda pobierająca template atrybutu
        /// </summary>
        /// <param name="a_templates">dostępne atrybuty</param>
        /// <param name="a_name">nazwa atrybutu</param>
        /// <returns>template atrybutu</returns>
        private static AttributeTemplateDT GetAttributeTemplate(IEnumerable<AttributeTemplateDT> a_templates, string a_name)
        {
            // string.Equals here is ordinal and case-sensitive; the first match is returned, or
            // null when no template has that name.
            return a_templates.Where(a => a.Name.Equals(a_name)).FirstOrDefault();
        }

        /// <summary>
        /// Pobieranie wartości z kontrolki w zależności od jej typu
        /// </summary>
        /// <param name="a_control">kontrolka</param>
        /// <returns>wartosc</returns>
        private static string GetValueFromControl(Control a_control)
        {
            // A checkbox yields "True" or "False" from bool.ToString, which bool.TryParse in
            // CreateAttribute reads back; any other control type yields an empty string.
            var textBox = a_control as TextBox;
            if (textBox != null)
            {
                return textBox.Text;
            }

            var checkBox = a_control as CheckBox;
            if (checkBox != null)
            {
                return checkBox.Checked.ToString();
            }

            var dropDownList = a_control as DropDownList;
            if (dropDownList != null)
            {
                return dropDownList.SelectedValue;
            }

            return string.Empty;
        }

        /// <summary>
        /// Tworzenie kontrolek według zdefiniowanego układu
        /// </summary>
        /// <param name="a_attributes">atrybuty</param>
        /// <param name="a_layout">układ</param>
        private void CreateInternalWithDefinedLayout(IEnumerable<AttributeTemplateDT> a_attributes, Layout a_layout)
        {
            // Each element becomes its own row of the outer table, in layout order, so the save
            // button always comes after all elements.
            foreach (var element in a_layout.Elements)
            {
                CreateElement(element, a_attributes);
            }

            if (IsSaveButtonVisible)
            {
                AddSaveButton();
            }
        }

        /// <summary>
        /// Dodawanie przycisku 'Zapisz'
        /// </summary>
        private void AddSaveButton()
        {
            // The button sits alone in a full-width, right-aligned row at the bottom of the outer
            // table.
            var row = new TableRow();
            var cell = new TableCell();
            var saveButton = new Button();
            saveButton.Text = PolishResources.SaveAttrinutes;
            saveButton.Click += SaveButtonClick;
            cell.Controls.Add(saveButton);
            cell.Width = new Unit(100d, UnitType.Percentage);
            cell.HorizontalAlign = HorizontalAlign.Right;
            row.Cells.Add(cell);
            m_userTable.Rows.Add(row);
        }

        /// <summary>
        /// Tworzenie elementu układu
        /// </summary>
        /// <param name="a_element">element</param>
        /// <param name="a_attributes">atrybuty</param>
        private void CreateElement(Element a_element, IEnumerable<AttributeTemplateDT> a_attributes)
        {
            // A plain Control acts as a wrapper so fieldset literals can enclose the element
            // table.
            var container = new Control();
            var groupingElement = a_element as GroupingElement;

            if (groupingElement != null)
            {
                var beginLiteral = new LiteralControl();
                // For a grouping element the table is enclosed by a fieldset whose legend is the
                // group name; the literal added after the table closes it.
                beginLiteral.Text = "<fieldset><legend>" + groupingElement.GroupName + "</legend>";
                container.Controls.Add(beginLiteral);
            }

            var elementTable = new Table();
            container.Controls.Add(elementTable);

            if (groupingElement != null)
            {
                var endLiteral = new LiteralControl();
                endLiteral.Text = "</fieldset>";
                container.Controls.Add(endLiteral);
            }

            elementTable.Width = new Unit(100d, UnitType.Percentage);
            elementTable.CellSpacing = 2;
            elementTable.CellPadding = 2;

            // One row only: all columns of an element sit side by side as cells of this row.
            var elementRow = new TableRow();
            elementTable.Rows.Add(elementRow);

            var containerCell = new TableCell();
            containerCell.Controls.Add(container);
            var containerRow = new TableRow();
            containerRow.Cells.Add(containerCell);
            m_userTable.Rows.Add(containerRow);

            foreach (var column in a_element.Columns)
            {
                // Each column adds one cell to elementRow and fills it with its own table of
                // attribute rows.
                CreateColumn(a_element, groupingElement, elementRow, column, a_attributes);
            }
        }

        /// <summary>
        /// Tworzenie kolumny elementu
        /// </summary>
        /// <param name="a_element">element</param>
        /// <param name="a_groupingElement">element grupujący</param>
        /// <param name="a_elementRow">wiersz elementu</param>
        /// <param name="a_column">kolumna</param>
        /// <param name="a_attributes">atrybuty</param>
        private void CreateColumn(Element a_element, GroupingElement a_groupingElement, TableRow a_elementRow, Column a_column, IEnumerable<AttributeTemplateDT> a_attributes)
        {
            var columnCell = new TableCell();
            // The width is split evenly, e.g. 3 columns give each cell 33.33%; this runs only from
            // the column loop, so Columns.Count is at least 1 here.
            columnCell.Width = new Unit(100d / a_element.Columns.Count, UnitType.Percentage);
            columnCell.VerticalAlign = VerticalAlign.Top;
            a_elementRow.Cells.Add(columnCell);

            var columnTable = new Table();
            columnTable.Width = new Unit(100d, UnitType.Percentage);
            columnTable.Style[HtmlTextWriterStyle.TextAlign] = "left";
            if (a_groupingElement == null)
            {
                // Ungrouped elements get a 100px left indent in place of the fieldset frame.
                columnTable.Style[HtmlTextWriterStyle.PaddingLeft] = "100px";
            }
            columnTable.CellSpacing = 2;
            columnTable.CellPadding = 2;
            columnCell.Controls.Add(columnTable);

            foreach (var attribute in a_column.Attributes)
            {
                CreateAttribute(columnTable, a_attributes, attribute);
            }
        }

        /// <summary>
        /// Tworzenie wiersza z atrybutem
        /// </summary>
        /// <param name="a_columnTable">tabela kolumny</param>
        /// <param name="a_attributes">atrybuty</param>
        /// <param name="a_attribute">informacje o atrybucie</param>
        private void CreateAttribute(Table a_columnTable, IEnumerable<AttributeTemplateDT> a_attributes, AttributeInfo a_attribute)
        {
            // Layout entries that name no known template produce no row at all.
            var template = GetAttributeTemplate(a_attributes, a_attribute.Name);
            if (template == null)
            {
                return;
            }

            var row = new TableRow();
            row.Height = new Unit(30d, UnitType.Pixel);

            var labelCell = new TableCell();
            labelCell.Width = new Unit(120d, UnitType.Pixel);
            var label = new Label();
            // Required attributes get an asterisk and a different CSS class, e.g. "Name* :"
            // instead of "Name:".
            if (template.Required)
            {
                labelCell.CssClass = "CSS_TextReq";
                label.Text = a_attribute.Name + "* :";
            }
            else
            {
                labelCell.CssClass = "CSS_Label";
                label.Text = a_attribute.Name + ":";
            }
            label.Width = new Unit(100d, UnitType.Percentage);
            labelCell.Controls.Add(label);

            var valueCell = new TableCell();
            valueCell.CssClass = "CSS_Text";

            if (template.Type.IsBool)
            {
                var checkBox = new CheckBox();
                checkBox.CssClass = "CSS_CheckBox";
                if (template.Item != null && !string.IsNullOrEmpty(template.Item.Value))
                {
                    bool isChecked;
                    // bool.TryParse accepts "True" or "false" in any case; an unparseable value
                    // leaves isChecked false, so the box is unchecked.
                    bool.TryParse(template.Item.Value, out isChecked);
                    checkBox.Checked = isChecked;
                }
                else
                {
                    checkBox.Checked = false;
                }
                // The attribute name becomes the control ID that GetAttributesMap later searches
                // for; with duplicate names only the first editor found in depth-first order is
                // read.
                checkBox.ID = a_attribute.Name;
                valueCell.Controls.Add(checkBox);
            }
            else if (template.Type.IsChoice)
            {
                var dropDownList = new DropDownList();
                dropDownList.CssClass = "CSS_DropDown";
                if (!string.IsNullOrEmpty(template.Type.ChoiceValues))
                {
                    // For example "A|B|C" gives the items "", "A", "B", "C"; the leading empty
                    // item allows no selection, which GetValueFromControl then reads as an empty
                    // string.
                    var choices = template.Type.ChoiceValues.Split('|');
                    var items = new List<string>();
                    items.AddRange(choices);
                    items.Insert(0, "");
                    dropDownList.DataSource = items;
                    dropDownList.DataBind();
                    if (template.Item != null && !string.IsNullOrEmpty(template.Item.Value))
                    {
                        dropDownList.SelectedValue = template.Item.Value;
                    }
                }
                dropDownList.ID = a_attribute.Name;
                valueCell.Controls.Add(dropDownList);
            }
            else
            {
                // Any type that is neither bool nor choice gets a free-text box; a null Item
                // leaves it empty.
                var textBox = new TextBox();
                textBox.CssClass = "CSS_TextBox";
                textBox.Width = new Unit(100d, UnitType.Percentage);
                if (template.Item != null)
                {
                    textBox.Text = template.Item.Value;
                }
                textBox.ID = a_attribute.Name;
                valueCell.Controls.Add(textBox);
            }

            row.Cells.Add(labelCell);
            row.Cells.Add(valueCell);
            a_columnTable.Rows.Add(row);
        }

        /// <summary>
        /// Pobieranie mapy nazw atrybutów i ich wartości z kontrolek
        /// </summary>
        /// <returns>mapa atrybutów</returns>
        private Dictionary<string, string> GetAttributesMap()
        {
            var map = new Dictionary<string, string>();
            // Names come from the ViewState cache, not from the templates loaded for the current
            // render.
            foreach (var name in AttributesTemplates.Keys)
            {
                var control = FindControl(name);
                // Names with no editor among the children, such as attributes absent from the
                // layout, are left out of the map, so the service receives only attributes that
                // were shown.
                if (control != null)
                {
                    var value = GetValueFromControl(control);
                    map.Add(name, value);
                }
            }
            return map;
        }

        /// <summary>
        /// Przygotowanie komunikatu z błędami
        /// </summary>
        /// <param name="a_title">tytuł</param>
        /// <param name="a_messages">błędy</param>
        /// <returns>komunikat</returns>
        private static string PrepareMessage(string a_title, Dictionary<string, DomainEvent> a_messages)
        {
            var builder = new StringBuilder();
            // The result is HTML: the title line, then one line per failing attribute giving the
            // Values label, the quoted attribute name and the translated error, each ending in
            // <br>.
            builder.AppendFormat("{0}:<br>", a_title);
            foreach (var message in a_messages)
            {
                builder.AppendFormat("{0} '{1}': {2}<br>", PolishResources.Values, message.Key, ErrorsTranslator.GetErrorMessage(message.Value));
            }
            return builder.ToString();
        }

        /// <summary>
        /// Sprawdzenie czy ustawiono identyfikator obiektu
        /// </summary>
        /// <returns>czy stan jest poprawny</returns>
        private bool CheckIfInitialStateIsCorrect()
        {
            // Zero or negative IDs count as no parent object being set.
            if (ObjectId <= 0)
            {
                AddMessage(PolishResources.NoParentObject, VALIDATOR_TYPE.Error);
                return false;
            }
            return true;
        }

        /// <summary>
        /// Wyszukiwanie kontrolki na stronie
        /// </summary>
        /// <param name="a_id">identyfikator kontrolki</param>
        /// <returns>kontrolka</returns>
        private Control FindControl(string a_id)
        {
            // The search covers only the controls created by this list, so controls elsewhere on
            // the page with the same ID are not picked up.
            EnsureChildControls();
            // EnsureChildControls above builds the editors first if they do not exist yet;
            // top-level children are then searched in order, and null is returned when none
            // contains the ID.
            Control control = null;
            foreach (Control child in Controls)
            {
                control = RecursivelyFindControl(child, a_id);
                if (control != null)
                {
                    break;
                }
            }
            return control;
        }

        /// <summary>
        /// Rekurencyjne wyszukiwanie kontrolki
        /// </summary>
        /// <param name="a_control">kontrolka nadrzędna</param>
        /// <param name="a_id">identyfikator kontrolki</param>
        /// <returns>kontrolka</returns>
        private static Control RecursivelyFindControl(Control a_control, string a_id)
        {
            // IDs are compared directly so that the search never leaves the given subtree.
            // Descending into each child reaches controls nested in other naming containers. The
            // first match in depth-first order is returned.
            var control = a_control.ID == a_id ? a_control : null;
            if (control == null)
            {
                foreach (Control child in a_control.Controls)
                {
                    control = RecursivelyFindControl(child, a_id);
                    if (control != null)
                    {
                        break;
                    }
                }
            }
            // Null when neither this control nor any descendant has the requested ID.
            return control;
        }
    }
}

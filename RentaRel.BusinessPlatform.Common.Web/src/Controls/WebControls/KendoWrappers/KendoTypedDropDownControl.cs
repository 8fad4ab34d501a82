/*
 * Generic base for Kendo drop-downs that keep the selection in Text as a comma-separated string.
 * Subclasses turn each entry into T through the abstract ConvertValue, IsEmpty, TryParse and
 * EmptyValue. Options come from DataSource or from items added with AddOption. ControlArguments
 * names the data source and its field names, and KendoPreRender adds the remaining settings,
 * including the initial value, before calling the base. Of the custom events, only OnChange is
 * wired, by adding its script to the client change handlers.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Web;
using System.Web.UI;
using RentaRel.BusinessPlatform.Common.Enums;
using RentaRel.BusinessPlatform.Guts.CustomEventsFramework;

namespace RentaRel.BusinessPlatform.Common.Web.Controls.WebControls.KendoWrappers
{
    public abstract class KendoTypedDropDownControl<T> : KendoDropDownControl
    {
        protected readonly List<KendoDropDownListItem> Items = new List<KendoDropDownListItem>();

        protected override HtmlTextWriterTag TagKey => HtmlTextWriterTag.Select;

        public bool MultiSelect { get; set; }

        /// <summary>
        /// The getter returns the first selected value or default(T). Setting null is ignored and
        /// does not clear the selection.
        /// </summary>
        public T SelectedValue
        {
            get => SelectedValues.FirstOrDefault();
            set
            {
                if (value != null)
                {
                    SelectedValues = new[] {value};
                }
            }
        }

        public T[] SelectedValues
        {
            get
            {
                if (MultiSelect)
                {
                    // Example, in multi-select with the string subclass: Text "a,,b" splits to a,
                    // "", b, and IsEmpty removes the blank, giving [a, b]; a null Text gives an
                    // empty array.
                    return Text?.Split(',').Select(ConvertValue).Where(x => !IsEmpty(x)).ToArray() ?? Array.Empty<T>();
                }

                // In single-select mode the whole Text is converted as one value, commas included.
                var value = ConvertValue(Text);
                return IsEmpty(value) ? Array.Empty<T>() : new[] {value};
            }
            set
            {
                // Values are joined with commas, so a value must contain no comma to read back as
                // one entry.
                Text = value != null ? string.Join(",", value) : null;
            }
        }

        public bool AutoWidth { get; set; }

        public string InvalidItemMessage { get; set; }

        public int MaxHeight { get; set; }

        public bool SelectableCategory { get; set; } = true;

        public string BlankValueText { get; private set; }

        public bool Searchable { get; set; } = true;

        public object DataSource { get; set; }

        public string DataTextField { get; set; }

        public string DataValueField { get; set; }

        protected abstract T EmptyValue { get; }

        public bool IsBlankValueVisible => !string.IsNullOrEmpty(BlankValueText);

        public KendoDropDownListItem AddOption(string text, string value = null)
        {
            // The text is HTML-decoded before it is stored; "&amp;" is kept as "&".
            KendoDropDownListItem item = new KendoDropDownListItem {Value = value, Text = HttpUtility.HtmlDecode(text)};
            Items.Add(item);
            return item;
        }

        public void SetBlankValueText(string text)
        {
            // Null or empty input becomes a single space, so IsBlankValueVisible still turns true.
            BlankValueText = string.IsNullOrEmpty(text) ? " " : text;
        }

        protected abstract T ConvertValue(string valueAsString);

        protected abstract bool IsEmpty(T value);

        protected abstract bool TryParse(string value, out T output);

        protected override string InitializationJavaScriptFunction => MultiSelect ? "kendoArchMultiSelect" : "kendoArchComboBox";

        protected override Dictionary<string, object> ControlArguments
        {
            get
            {
                // The field names default to "text" and "id" when none are set.
                var controlArguments = new Dictionary<string, object>
                {
                    {"dataSource", DataSource ?? Items},
                    {"dataTextField", string.IsNullOrEmpty(DataTextField) ? "text" : DataTextField},
                    {"dataValueField", string.IsNullOrEmpty(DataValueField) ? "id" : DataValueField}
                };

                return controlArguments;
            }
        }

        protected override string AdditionalInitializationScript => $"$('#{ClientID}').data('controlName', '{InitializationJavaScriptFunction}')";

        protected override void KendoPreRender()
        {
            if (DataSource != null)
            {
                // With a DataSource the asyncDB flag is set, and any items added by hand are sent
                // as additionalItems.
                Arguments["asyncDB"] = 1;
                if (Items.Any())
                {
                    Arguments["additionalItems"] = Items;
                }
            }
            if (MaxHeight > 0)
            {
                Arguments["maxHeight"] = MaxHeight;
            }
            
            // Sent only when false.
            if (!SelectableCategory)
            {
                Arguments["selectableCategory"] = SelectableCategory;
            }
            if (IsBlankValueVisible)
            {
                // The same text serves as both placeholder and option label.
                Arguments["placeholder"] = Arguments["optionLabel"] = BlankValueText;
            }
            Arguments["invalidItemMessage"] = InvalidItemMessage;
            // The selected values are used if there are any. Otherwise single-select with no blank
            // text takes the first item's value, and every other case gets null. Example: items
            // with values "1" and "2", nothing selected and no blank text give "1".
            Arguments["value"] = SelectedValues.Any() ? (object) SelectedValues : !IsBlankValueVisible && !MultiSelect ? Items.FirstOrDefault()?.Value : null;
            Arguments["autoWidth"] = AutoWidth;
            Arguments["searchable"] = Searchable;

            // Runs last, after all the arguments above are set.
            base.KendoPreRender();
        }

        public override void RegisterCustomEvents(List<CustomEvent> customEvents)
        {
            var onChangeEventName = ClientSideEvents.OnChange.ToString();
            // SingleOrDefault throws if more than one event carries the OnChange name.
            var customEvent = customEvents.SingleOrDefault(x => x.Name == onChangeEventName);
            if (!string.IsNullOrEmpty(customEvent?.JavaScript))
            {
                OnClientChangeScripts.Add(customEvent.JavaScript);
            }
        }
    }
}

using System;
using System.Collections.ObjectModel;
using System.Web.UI.WebControls;


namespace RentaRel.Framework.Web.Core.WebControls
{
    /// <summary>
    /// Picker for a date range from one date to another.
    /// </summary>
    public interface IFromToPicker : IFromToPickerMethod
    {
        /// <summary>
        /// Gets the defaults.
        /// </summary>
        /// <value>The defaults.</value>
        IFromToPicker Defaults { get; }

        /// <summary>
        /// Gets the options.
        /// </summary>
        /// <value>The options.</value>
        Collection<FromToOptionsItem> Options { get; }

        /// <summary>
        /// Gets or sets the selected date FROM.
        /// </summary>
        /// <value>The selected date FROM.</value>
        DateTime? SelectedDateFrom { get; set; }

        /// <summary>
        /// Gets or sets the selected date to.
        /// </summary>
        /// <value>The selected date to.</value>
        DateTime? SelectedDateTo { get; set; }

        /// <summary>
        /// Gets or sets the type of the display.
        /// </summary>
        /// <value>The type of the display.</value>
        FromToPickerDisplayModes DisplayMode { get; set; }

        /// <summary>
        /// Gets or sets the date button image URL.
        /// </summary>
        /// <value>The date button image URL.</value>
        string ButtonImage { get; set; }

        /// <summary>
        /// Gets or sets the today button image URL.
        /// </summary>
        /// <value>The today button image src.</value>
        string TodayButtonImage { get; set; }

        /// <summary>
        /// Gets or sets the clear button image URL.
        /// </summary>
        /// <value>The clear button image URL.</value>
        string ClearButtonImage { get; set; }

        /// <summary>
        /// Gets or sets the date format.
        /// </summary>
        /// <value>The date format.</value>
        string DateFormat { get; set; }

        /// <summary>
        /// Gets or sets a value indicating whether [show available].
        /// </summary>
        /// <value><c>true</c> if [show available]; otherwise, <c>false</c>.</value>
        bool ShowAvailable { get; set; }

        /// <summary>
        /// Gets or sets a value indicating whether this instance is available.
        /// </summary>
        /// <value><c>true</c> if this instance is available; otherwise, <c>false</c>.</value>
        bool IsAvailable { get; set; }

        /// <summary>
        /// Gets or sets a value indicating whether date picker is enabled.
        /// </summary>
        /// <value><c>true</c> if enabled; otherwise, <c>false</c>.</value>
        bool Enabled { get; set; }

        /// <summary>
        /// Gets or sets the min date.
        /// </summary>
        /// <value>The min date.</value>
        DateTime? MinDate { get; set; }

        /// <summary>
        /// Gets or sets the max date.
        /// </summary>
        /// <value>The max date.</value>
        DateTime? MaxDate { get; set; }

        /// <summary>
        /// Gets or sets the on client select.
        /// </summary>
        /// <value>The on client select.</value>
        string OnClientSelect { get; set; }

        /// <summary>
        /// Gets or sets a value indicating whether [close at top].
        /// </summary>
        /// <value><c>true</c> if [close at top]; otherwise, <c>false</c>.</value>
        bool CloseAtTop { get; set; }

        /// <summary>
        /// Gets the text box.
        /// </summary>
        /// <value>The text box.</value>
        ITextBox TextBox { get; }

        /// <summary>
        /// Gets or sets the min year range.
        /// </summary>
        /// <value>The min year range.</value>
        int? MinYearRange { get; set; }

        /// <summary>
        /// Gets or sets the max year range.
        /// </summary>
        /// <value>The max year range.</value>
        int? MaxYearRange { get; set; }

        /// <summary>
        /// Gets or sets the on change client event.
        /// </summary>
        /// <value>The on change client event.</value>
        string OnChangeClient { get; set; }

        /// <summary>
        /// Gets or sets the extended order.
        /// </summary>
        /// <value>The extended order.</value>
        string ExtendedOrder { get; set; }

        /// <summary>
        /// Gets or sets the week first day.
        /// </summary>
        /// <value>The week first day.</value>
        int WeekFirstDay { get; set; }

        /// <summary>
        /// Gets or sets a value indicating whether this instance is first day changable.
        /// </summary>
        /// <value><c>true</c> if this instance is first day changable; otherwise, <c>false</c>.</value>
        bool IsFirstDayChangable { get; set; }

        /// <summary>
        /// Gets or sets the current CSS class.
        /// </summary>
        /// <value>The current CSS class.</value>
        string CurrentCssClass { get; set; }

        /// <summary>
        /// Gets or sets the class standard.
        /// </summary>
        /// <value>The class standard.</value>
        string ClassStandard { get; set; }

        /// <summary>
        /// Gets or sets the class readonly.
        /// </summary>
        /// <value>The class readonly.</value>
        string ClassReadonly { get; set; }
    }
}

/*
 * Single-date picker: a nullable SelectedDate with optional MinDate and MaxDate, display mode,
 * format and client script hooks. It also gets Text and custom options from IDatePickerMethod and
 * CSS classes from ICssClass.
 */
using System;

namespace RentaRel.Framework.Web.Core.WebControls
{
    public interface IDatePicker : IDatePickerMethod, ICssClass
    {
        DatePickerDisplayModes DisplayMode { get; set; }

        DateTime? SelectedDate { get; set; }

        string DateFormat { get; set; }

        bool Enabled { get; set; }

        DateTime? MinDate { get; set;}

        DateTime? MaxDate { get; set; }

        string OnClientSelect { get; set; }

        string OnClientChange { get; set; }

        string ExtendedOrder { get; set; }
        bool? ShowAvailable { get; set; }
    }
}

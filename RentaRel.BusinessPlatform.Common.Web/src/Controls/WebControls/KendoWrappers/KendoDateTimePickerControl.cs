/*
 * A variant of the date picker that puts value, min, max and a withTime flag into
 * ControlArguments, sending null in place of the MinValue and MaxValue defaults. It keeps the
 * parent's SetArguments and Render unchanged.
 */
using System;
using System.Collections.Generic;
using RentaRel.BusinessPlatform.Common.Enums;

namespace RentaRel.BusinessPlatform.Common.Web.Controls.WebControls.KendoWrappers {
  public class KendoDateTimePickerControl : KendoDatePickerControl {

    public DateTimeType DateTimeType { get; set; }

    public string PlaceHolder { get; set; }

    protected override string InitializationJavaScriptFunction => "kendoMaskedDatePicker";

    protected override Dictionary<string, object> ControlArguments
    {
      get
      {
        // A null SelectedDate and one equal to DateTime.MinValue both become null, so an unset
        // date is never sent as year one.
        return new Dictionary<string, object>
        {
          { "value", (SelectedDate == null || SelectedDate == DateTime.MinValue) ? null : SelectedDate },
          { "min", MinDate==DateTime.MinValue ? null : (object)MinDate },
          { "max", MaxDate==DateTime.MaxValue ? null : (object)MaxDate },
          { "format", DateTimeFormat },
          { "withTime", true },
          { "mask", GetPattern(DateTimeFormat) }
        };
      }
    }
  }
}

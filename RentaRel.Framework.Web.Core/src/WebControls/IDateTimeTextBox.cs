/*
 * Masked text box for dates and times, with format, type, a non-nullable DateTimeValue and
 * IsValid.
 */
using System;

namespace RentaRel.Framework.Web.Core.WebControls
{
    public interface IDateTimeTextBox : IMaskedTextBox
    {
        string DateTimeFormat { get; set; }

        DateTimeType DateTimeType { get; set; }

        DateTime DateTimeValue { get; set; }

        bool IsValid();
    }
}

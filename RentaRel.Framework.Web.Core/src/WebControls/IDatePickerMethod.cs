/*
 * Text value, an Unavailable flag and a getter-only dictionary of string options that callers fill
 * in place.
 */
using System.Collections.Generic;

namespace RentaRel.Framework.Web.Core.WebControls
{
    public interface IDatePickerMethod
    {
        string Text { get; set; }

        bool Unavailable { get; set; }

        IDictionary<string, string> CustomOptions { get; }
    }
}

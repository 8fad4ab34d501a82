/*
 * Date and time part choice used by IDateTimeTextBox; Date is the zero default.
 */
using System;
using System.Web;

namespace RentaRel.Framework.Web.Core.WebControls
{
    public enum DateTimeType
    {
        Date,
        Time,
        DateTime,
        TimeNoSeconds,
        DateTimeNoSeconds,
        None
    }
}

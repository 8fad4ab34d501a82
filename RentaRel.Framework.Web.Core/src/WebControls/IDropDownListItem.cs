/*
 * Drop-down entry with a string Value and a Uri for an image.
 */
using System;

namespace RentaRel.Framework.Web.Core.WebControls
{
    public interface IDropDownListItem
    {
        string Value { get; set; }

        Uri ImageUrl { get; set; }
    }
}

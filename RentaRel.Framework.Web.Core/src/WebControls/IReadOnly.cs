/*
 * Combines IReadOnlyMethod with IsReadOnly and CoverInputs flags, a get-only collection of
 * controls, and a get-only Url.
 */
using System;
using System.Web.UI;
using System.Collections.ObjectModel;

namespace RentaRel.Framework.Web.Core.WebControls
{
    public interface IReadOnly
        : IReadOnlyMethod
    {
        bool IsReadOnly { get; set; }
        bool CoverInputs { get; set; }
        Collection<Control> ReadOnlyControls { get; }
        Uri Url { get; }
    }
}

/*
 * Text control bound to a dictionary. Values holds its string/Guid pairs, and ValueSelected holds
 * the chosen pair. SelectValue picks a pair by its Guid, and DictionaryStructure is a Guid as
 * well.
 */
using System;
using System.Collections.Generic;
using System.Web.UI;

namespace RentaRel.BusinessPlatform.Common.Web.Interfaces
{
    public interface IDictionaryControl : ITextControl
    {
        string ControlId { get; }

        string CSSStyle { get; set; }

        string Description { get; set; }

        KeyValuePair<string, Guid> ValueSelected { get; set; }

        List<KeyValuePair<string, Guid>> Values { get; set; }

        string SelectedValue { get; }

        Guid DictionaryStructure { get; set; }

        void SelectValue(Guid value);
    }
}

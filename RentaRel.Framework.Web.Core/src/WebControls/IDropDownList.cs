using System;
using System.Web.UI;
using System.Web.UI.WebControls;

using RentaRel.Framework.Web.Core.Resources;

using WebControls = System.Web.UI.WebControls;

namespace RentaRel.Framework.Web.Core.WebControls
{
    /// <summary>
    /// A drop-down list drawn on the client, kept in step with a server-side select.
    /// </summary>
    public interface IDropDownList : IDropDownListMethod, ICssClass
    {
        /// <summary>
        /// Attribute Collection of the select box
        /// </summary>
        AttributeCollection AttributesCollection { get; }

        /// <summary>
        /// Style Collection of the select box.
        /// </summary>
        CssStyleCollection StyleCollection { get; }

        /// <summary>
        /// Width of the option list, which is displayed after selecting the box.
        /// </summary>
        Unit OptionWidth { get; set; }

        /// <summary>
        /// Height of the option list, which is displayed after selecting the box.
        /// </summary>
        Unit OptionHeight { get; set; }

        /// <summary>
        /// Gets or sets the MaxOptionHeight.
        /// </summary>
        Unit MaxOptionHeight { get; set; }

        /// <summary>
        /// Width of the select box.
        /// </summary>
        Unit SelectWidth { get; set; }

        /// <summary>
        /// Height of the select box.
        /// </summary>
        Unit SelectHeight { get; set; }

        /// <summary>
        /// Actually selected value.
        /// </summary>
        string SelectedValue { get; set; }

        /// <summary>
        /// Actually selected values (works pairs with Multiselect property)
        /// </summary>
        string[] SelectedValues { get; set; }

        /// <summary>
        /// Data source for the control
        /// </summary>
        object DataSource { get; set; }

        /// <summary>
        /// Datasource target field.
        /// </summary>
        string DataValueField { get; set; }

        /// <summary>
        /// Datasource target text field.
        /// </summary>
        string DataTextField { get; set; }

        /// <summary>
        /// Gets or sets the OnChangeClient.
        /// </summary>
        string OnChangeClient { get; set; }

        /// <summary>
        /// Default item.
        /// </summary>
        IDropDownListItem DefaultItem { get; set; }

        /// <summary>
        /// Property enables and disables search box. Search box helps to look for an option within a large number of items.
        /// </summary>
        bool EnableSearch { get; set; }

        /// <summary>
        /// When there is no option list (server control is disabled) and seach box is enabled, this is a text information that is displyed on the option list.
        /// </summary>
        string NoClientClickDefaultOptionText { get; set; }

        /// <summary>
        /// This function can be used to add the first item to the option list even if the server list is disable.
        /// </summary>
        /// <param name="a_strValue">Value of the element.</param>
        /// <param name="a_strName">Name of the element</param>
        void AddOptionDefault(string a_strValue, string a_strName);

        /// <summary>
        /// Adds an item to the option list.
        /// </summary>
        void AddOption(string a_strValue, string a_strName);

        /// <summary>
        /// Event fired during option change, while server-side select list is disabled. Thanks to this event an element can disable other elements.
        /// </summary>
        OnChangeHandler OnChange { get; set; }

        /// <summary>
        /// Event fired after the option chage, if server-side select is enabled and such event occured. Thanks to this event the select can postback to the server-side.
        /// </summary>
        OnChangeHandler OnChangePostBack { get; set; }

        /// <summary>
        /// Controls description
        /// </summary>
        string Title { get; set; }

        /// <summary>
        /// Controls tooltip
        /// </summary>
        string ToolTip { get; set; }

        /// <summary>
        /// Element's TabIndex
        /// </summary>
        System.Int16 TabIndex { get; set; }

        /// <summary>
        /// Gets or sets a value indicating whether [auto hide panel].
        /// </summary>
        /// <value><c>true</c> if [auto hide panel]; otherwise, <c>false</c>.</value>
        bool AutoHidePanel { get; set; }

        /// <summary>
        /// Gets or sets the height of the empty option.
        /// </summary>
        /// <value>The height of the empty option.</value>
        Unit HeightEmptyOption { get; set;}

        /// <summary>
        /// Gets or sets a value indicating whether this <see cref="IDropDownList"/> is enabled.
        /// </summary>
        /// <value><c>true</c> if enabled; otherwise, <c>false</c>.</value>
        bool Enabled { get; set; }

        /// <summary>
        /// Gets or sets a value indicating whether [ignore case].
        /// </summary>
        /// <value><c>true</c> if [ignore case]; otherwise, <c>false</c>.</value>
        bool IgnoreCase { get; set; }

        /// <summary>
        /// Gets or sets a value indicating whether this <see cref="IDropDownList"/> is multiselect.
        /// </summary>
        /// <value><c>true</c> if multiselect; otherwise, <c>false</c>.</value>
        bool Multiselect { get; set; }
    }
}

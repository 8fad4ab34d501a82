namespace RentaRel.Framework.Web.Core.WebControls
{
    /// <summary>
    /// Text of the range as typed or shown.
    /// </summary>
    public interface IFromToPickerMethod
    {
        /// <summary>
        /// Gets or sets the text.
        /// </summary>
        /// <value>The text.</value>
        string Text { get; set; }
    }
}

/*
 * Text box with an input mask, placeholder, pattern and a flag requiring the full mask length.
 */
namespace RentaRel.Framework.Web.Core.WebControls
{
    public interface IMaskedTextBox : ITextBox, IMaskedTextBoxMethod
    {
        string Mask { get; set; }

        string PlaceHolder { get; set; }

        string Pattern { get; set; }

        bool MustMatchLength { get; set; }
    }
}

using System.Web;

namespace RentaRel.Framework.Web.WebControls
{
  /// <summary>
  /// Encodes text taken from users or the store for the place it is shown in.
  /// </summary>
  public static class TextHtmlEncoder
  {
    /// <summary>
    /// For text written as markup (labels, cells): HTML-encoded.
    /// </summary>
    public static string HtmlEncodeForLabel(string a_text)
    {
      return HttpUtility.HtmlEncode(a_text);
    }

    /// <summary>
    /// For a text box value: the text box encodes its value when it renders, so the text is given back as
    /// plain text (entities decoded) to avoid encoding it twice.
    /// </summary>
    public static string HtmlEncodeForTextBox(string a_text)
    {
      return HttpUtility.HtmlDecode(a_text);
    }
  }
}

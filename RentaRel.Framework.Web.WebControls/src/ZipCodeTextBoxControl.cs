namespace RentaRel.Framework.Web.WebControls
{
  /// <summary>
  /// Text box for a Polish postal code (99-999).
  /// </summary>
  public class ZipCodeTextBoxControl : MaskedTextBoxControl
  {
    public ZipCodeTextBoxControl()
    {
      Mask = "99-999";
      MaxLength = 6;
    }
  }
}

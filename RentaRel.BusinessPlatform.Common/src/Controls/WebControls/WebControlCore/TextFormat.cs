namespace RentaRel.BusinessPlatform.Common.Controls.WebControls.WebControlCore
{
  /// <summary>
  /// The formats a text control shows its value in.
  /// </summary>
  public enum TextFormat
  {
    Date_format
  }
}

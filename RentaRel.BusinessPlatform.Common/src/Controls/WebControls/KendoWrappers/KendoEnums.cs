namespace RentaRel.BusinessPlatform.Common.Controls.WebControls.KendoWrappers
{
  // Options of the Kendo UI slider and progress bar; they go to the client as camel-cased strings.

  public enum KendoControlOrientation
  {
    Horizontal,
    Vertical
  }

  public enum ProgressBarType
  {
    Value,
    Percent,
    Chunk
  }

  public enum SliderTickPlacement
  {
    Both,
    TopLeft,
    BottomRight,
    None
  }

  /// <summary>
  /// How the slider's value is kept: as it is, or a percentage kept as a fraction.
  /// </summary>
  public enum SliderDataType
  {
    Decimal,
    DecimalPercent
  }
}

namespace RentaRel.BusinessPlatform.Forms.ControlInterfaces
{
  /// <summary>
  /// How a hidden form control is hidden: left out of the page, or kept and made invisible.
  /// </summary>
  public enum HidingMode
  {
    ControlRemoving,
    Visibility,
    Display,
    Invisibility,
    EscapingDiv,
    EscapingFrame,
    Stub
  }
}

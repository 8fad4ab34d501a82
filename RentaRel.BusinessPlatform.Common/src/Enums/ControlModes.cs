namespace RentaRel.BusinessPlatform.Common.Enums
{
  /// <summary>
  /// Whether a form control may be edited; a control set EDITABLE follows its container.
  /// </summary>
  public enum ReadOnlyMode
  {
    EDITABLE,
    READONLY,
    True = READONLY,
    ReadOnly = READONLY,
    READ_WRITE = EDITABLE,
    None = EDITABLE
  }
}

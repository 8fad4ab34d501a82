namespace RentaRel.BusinessPlatform.Forms.Enums
{
  /// <summary>
  /// What a form does about changes saved by others since it was loaded.
  /// </summary>
  public enum BeyondFormChangesMode
  {
    DetectDataModification,
    AlwaysReload
  }
}

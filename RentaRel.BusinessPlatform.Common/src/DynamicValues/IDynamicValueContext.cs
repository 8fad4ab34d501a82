namespace RentaRel.BusinessPlatform.Common.DynamicValues {
  /// <summary>
  /// The context a dynamic value is worked out in.
  /// </summary>
  public interface IDynamicValueContext {
  }
}

using RentaRel.VersionServer;

namespace RentaRel.BusinessPlatform.Common.DynamicValues {
  public static class VersionIdValueExtensions {
    /// <summary>
    /// The version the value gives in <paramref name="a_context"/>, as a new id of its own.
    /// </summary>
    public static VersionId ComputeVersionId(this DynamicValue<VersionId> a_value, IDynamicValueContext a_context) {
      return new VersionId(a_value.GetValue(a_context).Id);
    }
  }
}

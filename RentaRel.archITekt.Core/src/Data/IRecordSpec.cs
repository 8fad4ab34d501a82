namespace RentaRel.archITekt.Core.Data {
  /// <summary>
  /// The structure (record specification) of a data element.
  /// </summary>
  public interface IRecordSpec {
  }
}

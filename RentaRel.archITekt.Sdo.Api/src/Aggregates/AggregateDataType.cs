namespace RentaRel.archITekt.Sdo.Api.Aggregates {
  /// <summary>
  /// The data types an aggregate output can have. Older names (Bool, Integer, Float, Varchar,
  /// Date) are kept for files written by earlier versions.
  /// </summary>
  public enum AggregateDataType {
    String,
    Boolean,
    Decimal,
    Long,
    Double,
    DateTime,
    Guid,
    Bool,
    Integer,
    Float,
    Varchar,
    Date
  }
}

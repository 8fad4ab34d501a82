using System;
using RentaRel.BusinessPlatform.Lists.Columns.Interfaces;

namespace RentaRel.BusinessPlatform.Lists.QueryAbstraction {
  /// <summary>
  /// One condition of a list query: a column, an operator and the value compared with.
  /// </summary>
  [Serializable]
  public class Restrict {
    /// <summary>
    /// The comparison operators of a condition.
    /// </summary>
    public enum OP {
      EQ,
      EQUALS,
      NOT_EQUALS,
      LIKE,
      NOT_LIKE,
      SQL_LIKE,
      IS_NULL,
      IS_NOT_NULL,
      IN,
      AreEqual,
      AreLowerThan,
      AreLowerThanOrEqual,
      AreGreaterThanOrEqual,
      LTE = AreLowerThanOrEqual,
      GTE = AreGreaterThanOrEqual
    }

    public Restrict() { }

    public Restrict(IColumn a_subject, object a_value, OP a_operator) {
      Subject = a_subject;
      Value = a_value;
      Operator = a_operator;
    }

    /// <summary>
    /// Gets or sets the column the condition is on.
    /// </summary>
    public IColumn Subject { get; set; }

    /// <summary>
    /// Gets or sets the value the column is compared with.
    /// </summary>
    public object Value { get; set; }

    /// <summary>
    /// Gets or sets the comparison operator.
    /// </summary>
    public OP Operator { get; set; }
  }
}

namespace RentaRel.Framework.Formula {
  /// <summary>
  /// The result of calculating a formula node.
  /// </summary>
  public class NodeValue : ReturnType.IReturnedType {
    /// <summary>
    /// Initializes a new instance of the <see cref="NodeValue"/> class.
    /// </summary>
    public NodeValue(object a_value) {
      Value = a_value;
    }

    /// <summary>
    /// Gets the calculated value.
    /// </summary>
    public object Value { get; }

    public bool IsNull() => Value == null;
  }
}

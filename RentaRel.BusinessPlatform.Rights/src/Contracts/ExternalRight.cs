namespace RentaRel.BusinessPlatform.Rights.Contracts {
  /// <summary>
  /// An item published by an <see cref="IRightsExternalService"/>.
  /// </summary>
  public class ExternalRight {
    /// <summary>
    /// Initializes a new instance of the <see cref="ExternalRight"/> class.
    /// </summary>
    /// <param name="a_key">The item's key within its set.</param>
    /// <param name="a_name">The item's name.</param>
    public ExternalRight(string a_key, string a_name) {
      Key = a_key;
      Name = a_name;
    }

    /// <summary>
    /// Gets the item's key within its set.
    /// </summary>
    public string Key { get; }

    /// <summary>
    /// Gets the item's name.
    /// </summary>
    public string Name { get; }

    /// <summary>
    /// Gets or sets the item's description.
    /// </summary>
    public string Description { get; set; }
  }
}

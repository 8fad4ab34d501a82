namespace RentaRel.BusinessPlatform.Common.Navigation.Interfaces {
  /// <summary>
  /// Builds the addresses of one kind of navigation data and reads them back from the current request.
  /// </summary>
  public interface IAddressBuilder<T> {
    /// <summary>
    /// Builds the link for the navigation data.
    /// </summary>
    string GenerateLink(T a_navigationData);

    /// <summary>
    /// Reads the navigation data from the current request's query string; false when it does not hold one.
    /// </summary>
    bool TryParseFromQueryString(out T a_navigationData);

    /// <summary>
    /// The kind of page the next links are built for.
    /// </summary>
    PopupKind PopupKind { get; set; }
  }
}

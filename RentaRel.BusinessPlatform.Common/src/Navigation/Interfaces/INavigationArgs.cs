namespace RentaRel.BusinessPlatform.Common.Navigation.Interfaces {
  /// <summary>
  /// An action that opens an element, possibly in a popup.
  /// </summary>
  public interface INavigationArgs {
    FormOpenType FormOpenType { get; }

    IPopupArgs PopupArgs { get; }
  }
}

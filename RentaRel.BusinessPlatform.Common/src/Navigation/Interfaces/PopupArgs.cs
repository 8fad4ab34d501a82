namespace RentaRel.BusinessPlatform.Common.Navigation.Interfaces {
  /// <summary>
  /// The size of a popup window in pixels, from the width and height its arguments give; an empty
  /// or non-numeric size takes the platform's default (800 x 600, as menu items have).
  /// </summary>
  public static class PopupArgs {
    public static int GetPopupWidth(string a_width) {
      return GetSize(a_width, 800);
    }

    public static int GetPopupHeight(string a_height) {
      return GetSize(a_height, 600);
    }

    private static int GetSize(string a_size, int a_default) {
      return int.TryParse(a_size, out var size) && size > 0 ? size : a_default;
    }
  }
}

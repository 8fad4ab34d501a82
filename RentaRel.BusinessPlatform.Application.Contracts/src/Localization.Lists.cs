/*
 * Adds the list filter texts to Localization. They are read through the shared ResourceManager of
 * the main Localization resource base, not a base of their own, so their keys belong with that
 * base's entries.
 */
namespace RentaRel.BusinessPlatform.Application.Contracts {
  /// <summary>
  ///   The texts of the lists' filters.
  /// </summary>
  public partial class Localization {
    /// <summary>
    /// Each of these reads its key in Culture, or in the current thread's UI culture while Culture
    /// is null. GetString gives null for a key found in no culture, so callers get null rather than
    /// an exception.
    /// </summary>
    public static string Yes => ResourceManager.GetString("Yes", Culture);

    public static string No => ResourceManager.GetString("No", Culture);

    public static string AccessDeniedToViewTheList => ResourceManager.GetString("AccessDeniedToViewTheList", Culture);

    public static string AnErrorOccurredInField0KeyWordIsForbidden => ResourceManager.GetString("AnErrorOccurredInField0KeyWordIsForbidden", Culture);

    public static string AnErrorOccurredInField01CannotBeConvertedToType2 => ResourceManager.GetString("AnErrorOccurredInField01CannotBeConvertedToType2", Culture);

    public static string AnErrorOccurredInField0InvalidDateNarrowing => ResourceManager.GetString("AnErrorOccurredInField0InvalidDateNarrowing", Culture);

    public static string AnErrorOccurredInField0InvalidDate => ResourceManager.GetString("AnErrorOccurredInField0InvalidDate", Culture);

    public static string AnErrorOccurredInField0DateMustBeEarlierThan01011753 => ResourceManager.GetString("AnErrorOccurredInField0DateMustBeEarlierThan01011753", Culture);

    public static string AnErrorOccurredInField0ValueShouldBelongToSetYesNoTrueFalseOr10 => ResourceManager.GetString("AnErrorOccurredInField0ValueShouldBelongToSetYesNoTrueFalseOr10", Culture);

    public static string AnErrorOccurredInField0ValueShouldBelongToSetFrom1To2 => ResourceManager.GetString("AnErrorOccurredInField0ValueShouldBelongToSetFrom1To2", Culture);
  }
}

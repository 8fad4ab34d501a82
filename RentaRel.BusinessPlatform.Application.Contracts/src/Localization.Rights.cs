/*
 * Adds the texts of the rights administration and the report page to Localization. Like the list
 * texts, they come from the shared ResourceManager, so every key here has to sit in the main
 * Localization resource base.
 */
namespace RentaRel.BusinessPlatform.Application.Contracts {
  /// <summary>
  ///   The texts of the rights administration and the report page.
  /// </summary>
  public partial class Localization {
    /// <summary>
    /// No value is cached: every read asks the manager again in the static Culture. Culture is
    /// shared by all threads, so one setting of it changes these texts for every caller.
    /// </summary>
    public static string ManagePermissions => ResourceManager.GetString("ManagePermissions", Culture);

    public static string Permissions => ResourceManager.GetString("Permissions", Culture);

    public static string PermissionsHaveBeenSuccessfullySaved => ResourceManager.GetString("PermissionsHaveBeenSuccessfullySaved", Culture);

    public static string Details => ResourceManager.GetString("Details", Culture);

    public static string UserRoles => ResourceManager.GetString("UserRoles", Culture);

    public static string Usages => ResourceManager.GetString("Usages", Culture);

    public static string Edit => ResourceManager.GetString("Edit", Culture);

    public static string Save => ResourceManager.GetString("Save", Culture);

    public static string Warning => ResourceManager.GetString("Warning", Culture);

    public static string UnsavedChangesWillBeLostAreYouSureYouWantToContinue => ResourceManager.GetString("UnsavedChangesWillBeLostAreYouSureYouWantToContinue", Culture);

    public static string Available => ResourceManager.GetString("Available", Culture);

    public static string Chosen => ResourceManager.GetString("Chosen", Culture);

    public static string Choose => ResourceManager.GetString("Choose", Culture);

    public static string ReportView => ResourceManager.GetString("ReportView", Culture);
  }
}

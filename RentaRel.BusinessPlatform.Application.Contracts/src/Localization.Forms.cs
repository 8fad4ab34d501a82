/*
 * Exposes the form texts, such as the file upload and removal messages, as static properties of
 * Localization. Each text is read on every access from a resource base of its own in this
 * assembly, not from the shared ResourceManager, in the culture held by Culture.
 */
namespace RentaRel.BusinessPlatform.Application.Contracts {
  public partial class Localization {
    /// <summary>
    /// Null until FormsResourceManager first runs, then the one manager that every form text goes
    /// through.
    /// </summary>
    private static global::System.Resources.ResourceManager sm_forms;

    /// <summary>
    ///   Menedżer zasobów tekstów formularzy (Localization.Forms.resx).
    /// </summary>
    private static global::System.Resources.ResourceManager FormsResourceManager =>
      sm_forms ?? (sm_forms = new global::System.Resources.ResourceManager("RentaRel.BusinessPlatform.Application.Contracts.Localization.Forms", typeof(Localization).Assembly));

    /// <summary>
    /// Looked up again on each read, so a change to Culture shows at once. A key that is absent
    /// gives null rather than an exception, and the key must exist in the Forms resource base, not
    /// in the main Localization one.
    /// </summary>
    public static string AllowedExtensions0 => FormsResourceManager.GetString("AllowedExtensions0", Culture);

    public static string AreYouSureYouWantToRemoveTheElement => FormsResourceManager.GetString("AreYouSureYouWantToRemoveTheElement", Culture);

    public static string Control0RequiresJavascriptToBeEnabled => FormsResourceManager.GetString("Control0RequiresJavascriptToBeEnabled", Culture);

    public static string Empty => FormsResourceManager.GetString("Empty", Culture);

    public static string FailedToSaveFile0 => FormsResourceManager.GetString("FailedToSaveFile0", Culture);

    public static string File0IsNotDeleted => FormsResourceManager.GetString("File0IsNotDeleted", Culture);

    public static string FileIsTooBigMaximumFileSizeIs0Bytes => FormsResourceManager.GetString("FileIsTooBigMaximumFileSizeIs0Bytes", Culture);

    public static string FileSizeLimit0Bytes => FormsResourceManager.GetString("FileSizeLimit0Bytes", Culture);

    public static string InvalidFileExtensionCorrectExtensionsAre0 => FormsResourceManager.GetString("InvalidFileExtensionCorrectExtensionsAre0", Culture);

    public static string None => FormsResourceManager.GetString("None", Culture);

    public static string TheAllowedFileSizeHasBeenExceeded => FormsResourceManager.GetString("TheAllowedFileSizeHasBeenExceeded", Culture);

    public static string TheFileNameExceedsTheMaximumLength0 => FormsResourceManager.GetString("TheFileNameExceedsTheMaximumLength0", Culture);

    public static string TheTotaFileSizeHasBeenExceeded => FormsResourceManager.GetString("TheTotaFileSizeHasBeenExceeded", Culture);

  }
}

// The ids of the platform's predefined localized texts (system entries of the version server); their texts are
// read by Application.Contracts' Localization.Get(id).
using System;

namespace RentaRel.BusinessPlatform.Core.VersionServer.Predefined.System
{
  /// <summary>
  /// Ids of the predefined system texts.
  /// </summary>
  public static class Loc
  {
    /// <summary>
    /// Each id is a static readonly field rather than a const because a Guid cannot be a
    /// compile-time constant; its value is set when the class is first used.
    /// </summary>
    public static readonly Guid Action = new Guid("148f57a0-e16f-5f8a-8409-b6f9f7011156");
    public static readonly Guid AddFile = new Guid("46235772-b07a-5ae8-b62d-ad5fb7b70e70");
    /// <summary>
    /// A field's value is the key its text is stored under, so changing the value makes lookups
    /// through this field stop finding that text.
    /// </summary>
    public static readonly Guid AreYouSureYouWantToRemoveTheElement = new Guid("9f71d651-f83f-5a47-96ae-95c62cf0b2df");
    public static readonly Guid Cancel = new Guid("4707e3d2-5490-5388-bd3a-63aa4ab81bb7");
    public static readonly Guid ClickBeyondFrameToCloseThisPreview = new Guid("71e27cf5-16c1-5d88-9c42-23e8e6c03fdf");
    public static readonly Guid ConditionToRemoveElementWasNotMet = new Guid("b21211db-546a-5655-add1-f59314bb631d");
    public static readonly Guid ConfirmationOfTheOperation = new Guid("791575be-8d39-5c09-8fdf-e5f37099840c");
    public static readonly Guid CurrentActivityPerformerIsAlreadySpecified = new Guid("085ca9d7-058c-5261-a0fa-e749cfaa326d");
    public static readonly Guid CurrentActivityPerformerIsNotSpecified = new Guid("24ed6ca5-de4b-5dab-b2ce-c9cfc9220de0");
    /// <summary>
    /// Field names only label the ids in code; renaming a field keeps its value, so it still
    /// reaches the same text.
    /// </summary>
    public static readonly Guid Delete = new Guid("3e807fd2-bdc5-56f7-b539-094949406748");
    public static readonly Guid Download = new Guid("40c27705-261c-5dbe-9f59-ed42473f7532");
    public static readonly Guid DropFilesHereToUpload = new Guid("2c936177-577f-5be6-9f53-2810777e0007");
    public static readonly Guid Error = new Guid("b2b1a594-81a8-5c62-8914-68f8605b685e");
    public static readonly Guid Failure = new Guid("37bd9446-b546-5bfd-92ed-f781eecf4db3");
    /// <summary>
    /// Fields are listed in alphabetical order of their names; callers reach them by name, so a new
    /// id can go at its place in that order without affecting the others.
    /// </summary>
    public static readonly Guid File0HasInvalidExtensionOnly1AreAllowed = new Guid("dc02404c-96cc-5fdf-89da-c8bf8a53147c");
    public static readonly Guid File0IsEmptyPleaseSelectDifferentFile = new Guid("ba6aca97-e7af-5578-8d13-c0d5f8abadd0");
    public static readonly Guid File0IsTooLargeMaximumFileSizeIs1 = new Guid("2ebf98dd-7279-5eeb-8792-735240778340");
    public static readonly Guid File0IsTooSmallMinimumFileSizeIs1 = new Guid("b6686df3-c9a6-54fe-b57f-32c938b6989b");
    public static readonly Guid FilesAreBeingUploadedIfYouLeaveNowTheUploadWillBeCancelled = new Guid("e56881dc-0094-5082-a032-d1965043eb4d");
    public static readonly Guid Format = new Guid("a2167248-7245-53b6-91e2-50afe95f6e0a");
    /// <summary>
    /// Every id in this class is distinct; two fields sharing a value would read the same text.
    /// </summary>
    public static readonly Guid Name = new Guid("36130c68-cef0-5c93-bb17-d44e77cf9463");
    public static readonly Guid NoDot = new Guid("249ad87e-34f9-54b7-9e35-59adcb39e20f");
    public static readonly Guid NotSaved = new Guid("f44ef259-926b-51f1-9d33-6f1997b29b4c");
    public static readonly Guid Preview = new Guid("bd69205a-0197-558a-9c10-6ce7045258ba");
    public static readonly Guid Sending = new Guid("2a36ac81-cb2d-51df-a858-2446ab7cf188");
    public static readonly Guid Size = new Guid("aa95431f-2e06-5345-900e-bb196743ddf9");
    public static readonly Guid Status = new Guid("0fe94196-3f48-550c-9c2c-f971f5cc895d");
    public static readonly Guid Success = new Guid("a86cf11b-cd08-5bb9-8b3e-24d382234c25");
    /// <summary>
    /// A field returns the same Guid on every read, and Guid is a value type, so a caller that
    /// changes its copy does not change the field.
    /// </summary>
    public static readonly Guid UnableToRemoveElement = new Guid("617376c0-e66d-5db2-bd78-68dddf2abfa4");
  }
}

namespace RentaRel.Framework.Dictionaries.Enums
{
  /// <summary>
  /// The kind of dictionary object a control lists or lets the user select.
  /// </summary>
  public enum DictionaryControlObjectType
  {
    All,
    Element,
    DictionaryObject = Element,
    Category,
    View,
    Structure,
    Record
  }

  /// <summary>
  /// How a control walks a collection: its own elements, nested children (TreeNav), a tree, or categories.
  /// </summary>
  public enum DictionaryCollectionDisplayMode
  {
    ShowElements,
    TreeNav,
    Tree,
    Category
  }

  /// <summary>
  /// Which text of a dictionary object is shown.
  /// </summary>
  public enum DictionaryObjectDisplayParam
  {
    Name,
    Description,
    Value,
    Attribute,
    ID_ORM,
    ID_ORM_PATH,
    ID_ORM_PATHID_STRUCTURE,
    ONLY_STRUCTURE
  }

  /// <summary>
  /// The order of listed objects: as stored, by their index, or by the shown text.
  /// </summary>
  public enum SortType
  {
    Normal,
    SortedByIndex,
    SortedByName
  }

  /// <summary>
  /// A dictionary picker shown as a drop-down list or as a tree.
  /// </summary>
  public enum DictionaryComboBoxDisplayMode
  {
    DropDown,
    Tree,
    EditableCombo,
    DropdownList = DropDown,
    DROPDOWNLIST = DropDown
  }
}

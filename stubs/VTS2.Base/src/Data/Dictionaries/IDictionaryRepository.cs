// Stands in for VTS2.Base.Data.Dictionaries.IDictionaryRepository, the dictionaries (lookup tables) a VTS2 mapping may read.
namespace VTS2.Base.Data.Dictionaries {
  /// <summary>
  /// Lookup tables by name.
  /// </summary>
  public interface IDictionaryRepository {
    /// <summary>
    /// The value for <paramref name="a_key"/> in the dictionary <paramref name="a_dictionary"/>; null when absent.
    /// </summary>
    object Lookup(string a_dictionary, object a_key);
  }
}

// Stands in for VTS2.Base.Data.Dictionaries.IDictionaryLoader and IDictionaryLoaderFactory: the loader of the
// dictionaries VTS2 mappings read, and what makes one.
namespace VTS2.Base.Data.Dictionaries {
  /// <summary>
  /// Loads dictionaries (lookup tables) by name.
  /// </summary>
  public interface IDictionaryLoader : IDictionaryRepository {
  }

  /// <summary>
  /// Makes dictionary loaders.
  /// </summary>
  public interface IDictionaryLoaderFactory {
    IDictionaryLoader Create();
  }
}

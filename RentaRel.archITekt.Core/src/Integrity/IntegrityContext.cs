namespace RentaRel.archITekt.Core.Integrity {
  /// <summary>
  /// How a definition is checked: deeply (its parts compiled too) and for which data structures.
  /// </summary>
  public class IntegrityContext {
    public bool DeepCompilation { get; private set; }

    public bool UseNewDataStructures { get; private set; }

    public void SetDeepCompilation(bool a_deep) {
      DeepCompilation = a_deep;
    }

    public void SetUseNewDataStructures(bool a_use) {
      UseNewDataStructures = a_use;
    }
  }
}

using System;

namespace RentaRel.Framework.Dictionaries
{
  /// <summary>
  /// A dictionary loader that also finds an element by its id alone (whatever structure holds it).
  /// </summary>
  public interface IDictionaryElementLoader
  {
    /// <summary>
    /// The element with the id <paramref name="a_elementId"/>; null when no dictionary holds it.
    /// </summary>
    IDictionaryElement LoadElement(Guid a_elementId);
  }
}

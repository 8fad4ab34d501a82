using System.Collections.Generic;
using System.Linq;

namespace RentaRel.archITekt.Sdo.Api {
  /// <summary>
  /// A value together with the messages (errors, notes) gathered while producing it.
  /// </summary>
  public class InfoData<T> {
    /// <summary>
    /// Creates the data from a value and its messages.
    /// </summary>
    public InfoData(T a_value, IEnumerable<string> a_informations) {
      Value = a_value;
      Informations = (a_informations ?? Enumerable.Empty<string>()).ToList();
    }

    /// <summary>
    /// Gets the value; default when it could not be produced.
    /// </summary>
    public T Value { get; }

    /// <summary>
    /// Gets the messages gathered with the value.
    /// </summary>
    public IReadOnlyCollection<string> Informations { get; }

    /// <summary>
    /// Gets whether any message was gathered.
    /// </summary>
    public bool HasInformations => Informations.Count > 0;

    /// <summary>
    /// Keeps the messages and replaces the value.
    /// </summary>
    public InfoData<TNew> WithValue<TNew>(TNew a_value) {
      return new InfoData<TNew>(a_value, Informations);
    }

    /// <summary>
    /// Replaces the value and adds <paramref name="a_informations"/> after the messages kept.
    /// </summary>
    public InfoData<TNew> WithValue<TNew>(TNew a_value, IEnumerable<string> a_informations) {
      return new InfoData<TNew>(a_value, Informations.Concat(a_informations ?? Enumerable.Empty<string>()));
    }
  }

  /// <summary>
  /// Factory methods for <see cref="InfoData{T}"/>.
  /// </summary>
  public static class InfoData {
    /// <summary>
    /// A value with the messages gathered for it.
    /// </summary>
    public static InfoData<T> FromValue<T>(T a_value, IEnumerable<string> a_informations = null) {
      return new InfoData<T>(a_value, a_informations);
    }

    /// <summary>
    /// No value, only messages.
    /// </summary>
    public static InfoData<T> FromValue<T>(params string[] a_informations) {
      return new InfoData<T>(default(T), a_informations);
    }
  }
}

using System;

namespace RentaRel.Framework.Composition.Configuration {
	/// <summary>
	/// Klasy implementujące ten interfejs definiują metadane potrzebne do kategoryzowania komponentów.
	/// </summary>
	public interface IApplicationConfigurationMetadata {
		/// <summary>
		/// Definiuje aplikację do której pasuje ta konfiguracja
		/// </summary>
		string[] Targets { get; }

		/// <summary>
		/// Definiuje typy do których pasują te metadane.
		/// </summary>
		Type[] ConfigurationTypes { get; }
	}
}

namespace RentaRel.Framework.Composition {
	/// <summary>
	/// Definiuje źródło pochodzenia danego komponentu aplikacji.
	/// </summary>
	public enum ApplicationComponentSource {
		/// <summary>
		/// Komponenty odpowiedzialne za infrastrukturę - np. baza danych, połączenie do usługi centralnej etc.
		/// </summary>
		Infrastructure = 0,

		/// <summary>
		/// Komponenty odpowiedzialne za implementację podstawowej funkcjonalności.
		/// </summary>
		Core = 1,

		/// <summary>
		/// Komponenty odpowiedzialne za moduły uruchomione na żądanie klienta (tzw. plug-ins).
		/// </summary>
		Plugin = 2,

		/// <summary>
		/// Komponenty modułów (plug-ins) dostarczanych w repozytorium (blob).
		/// </summary>
		Blob = 8,

		/// <summary>
		/// Stored by number in exported catalog JSON; keep existing values fixed when adding
		/// members.
		/// </summary>
		Custom = 3,

		/// <summary>
		/// Komponenty jądra platformy (komunikacja między procesami), inicjowane przed komponentami modułów.
		/// </summary>
		Kernel = 4,

		/// <summary>
		/// Komponenty szkieletu aplikacji hostowanej przez platformę.
		/// </summary>
		CoreFramework = 5,

		/// <summary>
		/// Komponenty aplikacji (warstwa usług).
		/// </summary>
		Application = 6,

		/// <summary>
		/// Komponenty bez określonego źródła pochodzenia.
		/// </summary>
		Unknown = 7,

		/// <summary>
		/// Komponenty wskazane klasą w zestawie (assembly) modułu, inicjowane po pozostałych.
		/// </summary>
		ClassfileInAssembly = 9
	}
}

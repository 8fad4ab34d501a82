using System;

namespace RentaRel.Framework.Mvc.Common.OperationResults
{
	/// <summary>
	/// Wskazanie rodzaju komunikatu:
	/// <br/>- Sukces (udana operacja),
	/// <br/>- Warning (informacja, np. wskazująca na fakt, że pewne dane wyjściowe są niekompletne i wymagają uzupełnienia),
	/// <br/>- Shield (udana operacja w specyficznych warunkach, którą powinno się potwierdzić przez odpowiedniego doświadczonego operatora, jeżeli jest taka możliwość),
	/// <br/>- Błąd (coś jest nie tak, wiadomość przekazuje przyczyny).
	/// 
	/// <para>Dla wygody typówka jest oparta o enum-flagę, co daje możliwość iterowania info wybranej kategorii wiadomości i wykonania
	/// na niej stosownych operacji (np. wyłapać komunikaty o błędach, bez zwracania uwagi na pozostałe).</para>
	/// </summary>
	[Flags]
	public enum OperationStatus
	{
		/// <summary>
		/// Operacja zakończona sukcesem.
		/// </summary>
		Success = 1,
		/// <summary>
		/// Operacja zakończona sukcesem z pewnymi ograniczeniami lub problemami, które warto do użytkownika przekazać,
		/// a które operator systemu powinien najlepiej rozpoznać jako dopuszczalne.
		/// </summary>
		Warning = 2,
		/// <summary>
		/// Podobne założenie co do <see cref="Warning"/>, ale oznacza potrzebę podjęcia pewnych działań podjęcia ryzyka
		/// przez operatora systemu, co powinno skutkować odpowiednim potwierdzeniem.
		/// </summary>
		Shield = 4,
		/// <summary>
		/// Operacja zakończyła się wynikiem błędnym, bez możliwości tolerowania sytuacji.
		/// </summary>
		Error = 8
	}
}

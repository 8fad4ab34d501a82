using System;
using System.Diagnostics;

namespace RentaRel.Framework.Mvc.Common.OperationResults
{
	/// <summary>
	/// Komunikat przechowywany w <see cref="OperationSummary.Messages"/>, zawierający informację o jego typie
	/// (poprzez <see cref="Status"/> typu <see cref="OperationStatus"/>) oraz o treści (<see cref="Text"/>).
	/// </summary>
	[Serializable]
	[DebuggerDisplay("{Status}: {Text}")]
	public class StatusMessage
	{
		/// <summary>
		/// Typ komunikatu.
		/// </summary>
		public OperationStatus Status { get; }
		/// <summary>
		/// Treść komunikatu.
		/// </summary>
		public string Text { get; }

		/// <summary>
		/// Tworzy komunikat o wskazanym statusie i treści.
		/// </summary>
		/// <param name="status">Typ komunikatu (<see cref="OperationStatus"/>)</param>
		/// <param name="text">Treść komunikatu</param>
		public StatusMessage(OperationStatus status, string text)
		{
			// Status is expected to be a single flag. Filtering and Max in the summary treat it
			// that way.
			Status = status;
			Text = text;
		}

		/// <summary>
		/// Zwraca samą treść komunikatu.
		/// </summary>
		public override string ToString()
		{
			return Text;
		}

		/// <summary>
		/// Utworzenie komunikatu infomacji (czyli sukcesu).
		/// </summary>
		/// <param name="text">Treść komunikatu</param>
		/// <returns>Utworzony komunikat</returns>
		public static StatusMessage Info(string text)
		{
			// Here "info" means a Success-level message.
			return new StatusMessage(OperationStatus.Success, text);
		}

		/// <summary>
		/// Utworzenie komunikatu warningu.
		/// </summary>
		/// <param name="text">Treść komunikatu</param>
		/// <returns>Utworzony komunikat</returns>
		public static StatusMessage Warning(string text)
		{
			return new StatusMessage(OperationStatus.Warning, text);
		}

		/// <summary>
		/// Utworzenie komunikatu shield.
		/// </summary>
		/// <param name="text">Treść komunikatu</param>
		/// <returns>Utworzony komunikat</returns>
		public static StatusMessage Shield(string text)
		{
			return new StatusMessage(OperationStatus.Shield, text);
		}

		/// <summary>
		/// Utworzenie komunikatu błędu.
		/// </summary>
		/// <param name="text">Treść komunikatu</param>
		/// <returns>Utworzony komunikat</returns>
		public static StatusMessage Error(string text)
		{
			return new StatusMessage(OperationStatus.Error, text);
		}
	}
}

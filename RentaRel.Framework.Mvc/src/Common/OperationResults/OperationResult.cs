using System;
using System.Diagnostics;

namespace RentaRel.Framework.Mvc.Common.OperationResults
{
	/// <summary>
	/// Reprezentuje wynik jakiejś operacji, który zawiera dane (zagregowane porcje danych wyjściowych)
	/// i/lub informacje na temat statusu operacji (w tym opis błędów i/lub ostrzeżeń).
	/// </summary>
	[Serializable]
	[DebuggerDisplay("{Status} | Messages: {Messages.Count} | {Data}")]
	public class OperationResult : OperationSummaryFluent<OperationResult>
	{
		/// <summary>
		/// Dane wyjściowe operacji (nie muszą zostać ustawione, jeżeli status jest błędny),
		/// typu bezpośrednio serializowalnego, albo będącego serializowalnym na swój sposób.
		/// To dokładnie te dane, które będą zwrócone w akcji kontrollera.
		/// </summary>
		public object Data { get; set; }

		/// <summary>
		/// Tworzy instancję operacji z pustym Data i statusem Success.
		/// </summary>
		public OperationResult()
		{
		}

		/// <summary>
		/// Tworzy instancję operacji z ustawionym Data i statusem Success.
		/// </summary>
		public OperationResult(object data)
		{
			Data = data;
		}

		/// <summary>
		/// Fluent setter; replaces Data and returns this same instance.
		/// </summary>
		public OperationResult WithData(object data)
		{
			Data = data;
			return this;
		}

		#region Fabryki

		/// <summary>
		/// Factories build a fresh result. A null message only sets the status and adds no message.
		/// </summary>
		public static OperationResult GetSuccess(string message = null)
		{
			return new OperationResult().Success(message);
		}

		/// <summary>
		/// Returns the generic result, which keeps the data typed.
		/// </summary>
		public static OperationResult<T> GetSuccessWithData<T>(T data, string message = null)
		{
			return new OperationResult<T>(data).Success(message);
		}

		public static OperationResult GetWarning(string message = null)
		{
			return new OperationResult().Warning(message);
		}

		/// <summary>
		/// Shield ranks above Warning and below Error, so it marks the result as Shield unless an
		/// error is already present.
		/// </summary>
		public static OperationResult GetShield(string message = null)
		{
			return new OperationResult().Shield(message);
		}

		public static OperationResult GetError(string message = null)
		{
			return new OperationResult().Error(message);
		}

		#endregion
	}
}

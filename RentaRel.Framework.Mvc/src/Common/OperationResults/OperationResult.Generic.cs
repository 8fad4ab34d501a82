using System;
using System.Diagnostics;

namespace RentaRel.Framework.Mvc.Common.OperationResults
{
	/// <summary>
	/// Generyczna wersja <see cref="OperationResult"/>, w której <see cref="OperationResult.Data"/>
	/// zostało zastąpione przez porcję danych wskazanego typu <typeparamref name="T"/>.
	/// </summary>
	/// <typeparam name="T">typ danych wyjściowych (w <see cref="OperationResult.Data"/>)</typeparam>
	[Serializable]
	[DebuggerDisplay("{Status} | Messages: {Messages.Count} | {Data}")]
	public class OperationResult<T> : OperationSummaryFluent<OperationResult<T>>
	{
		/// <summary>
		/// Dane wyjściowe operacji (nie muszą zostać ustawione, jeżeli status jest błędny).
		/// To dokładnie te dane, które będą zwrócone w akcji kontrollera.
		/// </summary>
		public T Data { get; set; }

		/// <summary>
		/// Tworzy instancję operacji z <see cref="Data"/> równym <c>default(T)</c> (czyli <c>null</c>) i statusem Success.
		/// </summary>
		public OperationResult()
		{
		}

		/// <summary>
		/// Tworzy instancję operacji z ustawionym <see cref="Data"/> i statusem Success.
		/// </summary>
		/// <param name="data"></param>
		public OperationResult(T data)
		{
			// The status stays Success until a message or status is set.
			Data = data;
		}

		public OperationResult<T> WithData(T data)
		{
			Data = data;
			return this;
		}
		
		/// <summary>
		/// Copies Data and every message into a new untyped result; the source object is left
		/// unchanged.
		/// </summary>
		public static implicit operator OperationResult(OperationResult<T> otherResult)
		{
			return new OperationResult(otherResult.Data)
				.AddMessagesAndStatusFrom(otherResult);
		}

		/// <summary>
		/// A null Data gives default(T). Data of another type throws InvalidCastException and is
		/// not converted.
		/// </summary>
		public static implicit operator OperationResult<T>(OperationResult otherResult)
		{
			T data;
			if (otherResult.Data == null)
			{
				data = default;
			}
			else
			{
				if (!(otherResult.Data is T dataT))
				{
					// The message names the actual runtime type of Data to help find the mismatch.
					throw new InvalidCastException(
						$"Niepoprawne rzutowanie OperationResult na OperationResult<{typeof(T).Name}>. Data jest typu {otherResult.Data.GetType().FullName}.");
				}

				data = dataT;
			}
			return new OperationResult<T>(data)
				.AddMessagesAndStatusFrom(otherResult);
		}
	}
}

using System;

namespace RentaRel.Framework.Mvc.Common.OperationResults
{
	/// <summary>
	/// Podsumowanie operacji, z wynikami ujętymi jako lista komunikatów (klasy <see cref="StatusMessage"/> i flaga typu <see cref="OperationStatus"/>).
	/// </summary>
	/// <typeparam name="TSelf">typ chcący wykorzystać podsumowanie</typeparam>
	[Serializable]
	public abstract class OperationSummaryFluent<TSelf> : OperationSummary
		where TSelf : OperationSummaryFluent<TSelf>
	{
		/// <summary>
		/// Ustawienie wartości <see cref="OperationStatus.Success"/>, ewentualnie z komunikatem.
		/// </summary>
		/// <param name="message">Komunikat (może być null)</param>
		public TSelf Success(string message)
		{
			// Success(...) cannot clear an earlier warning or error, because the status only
			// rises.
			return SetStatus(OperationStatus.Success, message);
		}
		/// <summary>
		/// Ustawienie wartości <see cref="OperationStatus.Warning"/>, ewentualnie z komunikatem.
		/// </summary>
		/// <param name="message">Komunikat (opcjonalny)</param>
		public TSelf Warning(string message = null)
		{
			return SetStatus(OperationStatus.Warning, message);
		}
		/// <summary>
		/// Ustawienie wartości <see cref="OperationStatus.Shield"/>, ewentualnie z komunikatem.
		/// </summary>
		/// <param name="message">Komunikat (opcjonalny)</param>
		public TSelf Shield(string message = null)
		{
			return SetStatus(OperationStatus.Shield, message);
		}
		
		/// <summary>
		/// Ustawienie wartości <see cref="OperationStatus.Error"/>, ewentualnie z komunikatem.
		/// </summary>
		/// <param name="message">Komunikat (opcjonalny)</param>
		public TSelf Error(string message = null)
		{
			return SetStatus(OperationStatus.Error, message);
		}

		/// <summary>
		/// Ustawia status operacji na wskazany typ oraz dodaje opcjonalny komunikat.
		/// 
		/// <para>Gdy komunikat nie jest podany, to komunikat nie zostanie dodany.</para>
		/// <para>Gdy komunikat jest podany, to zostanie utworzony nowy komunikat o wskazanym statusie i zostanie dodany do listy.</para>
		/// </summary>
		/// <param name="status">Target <see cref="OperationStatus"/></param>
		/// <param name="message">Komunikat (opcjonalny, bez tego parametru nie zostanie dodany komunikat do listy)</param>
		public TSelf SetStatus(OperationStatus status, string message = null)
		{
			// With a null message only the status is merged; an empty string still adds a message.
			if (message == null)
			{
				SetStatusIfAllowed(status);
			}
			else
			{
				Add(new StatusMessage(status, message));
			}
			// Cast is valid only if TSelf is the actual derived type, which is the pattern the
			// generic constraint expects.
			return (TSelf)this;
		}

		/// <summary>
		/// Appends the other summary's messages and takes the worse of the two statuses. Calling it
		/// twice doubles the messages.
		/// </summary>
		public TSelf AddMessagesAndStatusFrom(OperationSummary other)
		{
			AddRange(other.Messages);
			// Needed when the other summary's status was raised without any message. Its messages
			// alone would not carry that status.
			SetStatus(other.Status);
			return (TSelf)this;
		}
	}
}

using System;
using System.Collections.Generic;
using System.Linq;

namespace RentaRel.Framework.Mvc.Common.OperationResults
{
	/// <summary>
	/// Podsumowanie operacji, z wynikami ujętymi jako lista komunikatów (zebranych w obiekty klasy <see cref="StatusMessage"/>)
	/// oraz flaga typu <see cref="OperationStatus"/>.
	/// </summary>
	[Serializable]
	public abstract class OperationSummary
	{
		/// <summary>
		/// Listy komunikatów o stanie operacji (mogą być pomocnicze, zawierać ostrzeżenia i błędy).
		/// </summary>
		protected readonly List<StatusMessage> _messages;
		/// <summary>
		/// Listy komunikatów o stanie operacji (mogą być pomocnicze, zawierać ostrzeżenia i błędy).
		/// </summary>
		public IReadOnlyList<StatusMessage> Messages => _messages;
		/// <summary>
		/// Status podsumowania, czyli najgorszy status z grupy przypisanych komunikatów,
		/// albo <see cref="OperationStatus.Success"/>, jeżeli nie ma komunikatów.
		/// </summary>
		public OperationStatus Status { get; protected set; }
		/// <summary>
		/// Czy jest sukcesem (czyli <see cref="Status"/> to <see cref="OperationStatus.Success"/>).
		/// </summary>
		public bool IsSuccess => Status == OperationStatus.Success;
		/// <summary>
		/// Czy jest warningiem (czyli <see cref="Status"/> to <see cref="OperationStatus.Warning"/>).
		/// </summary>
		public bool IsWarning => Status == OperationStatus.Warning;
		/// <summary>
		/// Czy jest shield (czyli <see cref="Status"/> to <see cref="OperationStatus.Shield"/>).
		/// </summary>
		public bool IsShield => Status == OperationStatus.Shield;
		/// <summary>
		/// Czy jest błędem (czyli <see cref="Status"/> to <see cref="OperationStatus.Error"/>).
		/// </summary>
		public bool IsError => Status == OperationStatus.Error;

		/// <summary>
		/// Konstruktor dla klas dziedziczących. Ustawia <see cref="Status"/> na <see cref="OperationStatus.Success"/>
		/// i tworzy puste <see cref="Messages"/>.
		/// </summary>
		protected OperationSummary()
		{
			// Starts as Success with no messages. Status can only worsen from here.
			_messages = new List<StatusMessage>();
			Status = OperationStatus.Success;
		}

		/// <summary>
		/// Łączy komunikaty ze wskazanych grup do pojedynczego string, w których
		/// poszczególne grupy oddzielone są wskazanym tekstem lub znakiem (<paramref name="separator"/>).
		/// </summary>
		/// <param name="separator">Separator do łączenia komunikatów z różnych grup.</param>
		/// <param name="typeFlags">Flagi określające, z których grup powinny zostać zebrane komunikaty.
		/// Do dyspozycji są cztery flagi.</param>
		/// <returns>Zagregowane komunikaty</returns>
		public string JoinMessages(string separator,
			OperationStatus typeFlags = OperationStatus.Success | OperationStatus.Warning |
				OperationStatus.Shield | OperationStatus.Error)
		{
			// Empty when no message matches. A null message text is joined as an empty string.
			return string.Join(separator, GetMessagesOfType(typeFlags).Select(m => m.Text));
		}

		/// <summary>
		/// Pobranie komunikatów o wskazanych typach.
		/// </summary>
		/// <param name="typeFlags">Flagi określające, z których grup powinny zostać zebrane komunikaty.
		/// Do dyspozycji są cztery flagi.</param>
		/// <returns>Komunikaty znajdujące się wybranej klasy/klas, zgodnie z wybranymi flagami.</returns>
		public IEnumerable<StatusMessage> GetMessagesOfType(OperationStatus typeFlags)
		{
			// Bitwise test, so flags can be combined: Warning | Error gives the messages of both
			// kinds.
			return Messages.Where(m => (m.Status & typeFlags) > 0);
		}

		/// <summary>
		/// Komunikaty sukcesu (<see cref="Messages"/>, odfiltrowane po <see cref="OperationStatus.Success"/>)
		/// </summary>
		public IEnumerable<string> SuccessMessages => GetMessagesOfType(OperationStatus.Success).Select(m => m.Text);
		/// <summary>
		/// Komunikaty warningu (<see cref="Messages"/>, odfiltrowane po <see cref="OperationStatus.Warning"/>)
		/// </summary>
		public IEnumerable<string> WarningMessages => GetMessagesOfType(OperationStatus.Warning).Select(m => m.Text);
		/// <summary>
		/// Komunikaty shield (<see cref="Messages"/>, odfiltrowane po <see cref="OperationStatus.Shield"/>)
		/// </summary>
		public IEnumerable<string> ShieldMessages => GetMessagesOfType(OperationStatus.Shield).Select(m => m.Text);

		/// <summary>
		/// Komunikaty błędu (<see cref="Messages"/>, odfiltrowane po <see cref="OperationStatus.Error"/>)
		/// </summary>
		public IEnumerable<string> ErrorMessages => GetMessagesOfType(OperationStatus.Error).Select(m => m.Text);

		/// <summary>
		/// Dodaje komunikat do listy i uwzględnia jego status w statusie podsumowania.
		/// </summary>
		/// <param name="message">Dodawany komunikat</param>
		protected void Add(StatusMessage message)
		{
			// The message is always stored, and its status is merged into the overall status.
			_messages.Add(message);
			SetStatusIfAllowed(message.Status);
		}

		protected void AddRange(IEnumerable<StatusMessage> messages)
		{
			// Adds the messages in order; each one can only raise the status.
			foreach (var message in messages)
			{
				Add(message);
			}
		}

		/// <summary>
		/// Takes the larger numeric value (Success 1 &lt; Warning 2 &lt; Shield 4 &lt; Error 8).
		/// This means the status never goes down. For example, after Error, a later Success(...)
		/// still leaves Error.
		/// </summary>
		protected void SetStatusIfAllowed(OperationStatus status)
		{
			Status = new[] { Status, status }.Max();
		}
	}
}

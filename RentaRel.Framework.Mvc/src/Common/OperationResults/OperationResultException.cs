using System;

namespace RentaRel.Framework.Mvc.Common.OperationResults
{
	/// <summary>
	/// Wyjątek, który może zostać użyty do przepuszczania <see cref="OperationResult"/> aż do
	/// wystąpienia danej metody publicznej na zewnątrz heksagonu - wówczas ten wyjątek powinien
	/// być konwertowany na <see cref="OperationResult"/>.
	/// </summary>
	[Serializable]
	public class OperationResultException : Exception
	{
		/// <summary>
		/// Carries only a message text. The caller has to rebuild any OperationResult from that
		/// text.
		/// </summary>
		public OperationResultException(string message)
			: base(message)
		{ }

		public OperationResultException(string message, Exception inner)
			: base(message, inner)
		{ }
	}
}

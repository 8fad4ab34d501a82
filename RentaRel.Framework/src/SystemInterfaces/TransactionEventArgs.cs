using System;

namespace RentaRel.Framework.SystemInterfaces
{
  /// <summary>
  /// Data of <see cref="Data.IDataContext.TransactionComplete"/>: a transaction of the context was committed.
  /// </summary>
  public class TransactionEventArgs : EventArgs
  {
  }
}

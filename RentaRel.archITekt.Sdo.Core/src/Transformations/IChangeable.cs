/*
 * Exposes a DataChanged event for changes to its data.
 */
using System;

namespace RentaRel.archITekt.Sdo.Core.Transformations;

public interface IChangeable
{
  event EventHandler<EventArgs> DataChanged;
}

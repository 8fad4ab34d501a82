/*
 * Exposes current errors, lets a caller mark an invalid element by tag, and raises an event that
 * carries the changed errors.
 */
using System;
using System.Collections.Generic;

namespace RentaRel.archITekt.Sdo.Core.Transformations;

public interface IWithErrors
{
  IEnumerable<ErrorData> GetErrors();

  void MarkInvalidElement(object tag);

  event Action<IEnumerable<ErrorData>> ErrorsChanged;
}

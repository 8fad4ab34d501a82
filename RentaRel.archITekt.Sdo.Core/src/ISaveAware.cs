/*
 * Requests saving through the RequestSave event and is notified through a Saved call.
 */
using System;

namespace RentaRel.archITekt.Sdo.Core;

public interface ISaveAware
{
  event Action RequestSave;

  void Saved();
}

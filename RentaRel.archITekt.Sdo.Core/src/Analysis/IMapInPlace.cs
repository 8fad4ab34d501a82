/*
 * Exposes a result record spec and processes DataRecord instances one at a time.
 */
using VTS2.Base.Data;

namespace RentaRel.archITekt.Sdo.Core.Analysis;

public interface IMapInPlace
{
  RecordSpec ResultSchema { get; }

  void ProcessData(DataRecord record);
}

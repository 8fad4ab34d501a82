/*
 * Live set of train aggregate descriptions, with an event that signals when the trains change.
 */
using System;
using System.Collections.Generic;

namespace RentaRel.archITekt.Sdo.Core.DataSpaceEditor;

public interface ITrainLiveSource
{
  event Action TrainsChanged;

  IEnumerable<TrainDescription> TrainAggregates { get; }
}

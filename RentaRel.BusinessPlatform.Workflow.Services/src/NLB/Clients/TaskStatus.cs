/*
 * Serializable task states with explicit numbers, so reordering members keeps each value.
 */
using System;

namespace RentaRel.BusinessPlatform.Workflow.Services.NLB.Clients
{
  [Serializable]
  public enum TaskStatus
  {
    New = 0,
    Executing = 1,
    Completed = 2,
    Locked = 3,
    Error = 4
  }
}

/*
 * Internal task lock contract: TryLock reports success and returns the lock through an out
 * parameter.
 */
using RentaRel.BusinessPlatform.Workflow.Services.NLB.Clients;

namespace RentaRel.BusinessPlatform.Workflow.Services.NLB.Services
{
  internal interface ITaskLockService
  {
    bool TryLock(int a_id, string a_ownerId, out TaskLock a_taskLock);
    TaskLock GetLock(int a_id);
  }
}

/*
 * Extends the base start-up by launching ComponentAvailabilityThread on the thread pool after all
 * devices have started; if a device fails to start, it is never launched.
 */
using System.Threading.Tasks;

using RentaRel.BusinessPlatform.Workflow.Services.NLB.Services;
using RentaRel.Framework;

namespace RentaRel.BusinessPlatform.Workflow.Services.NLB.Devices
{
	internal abstract class DatabaseHeartbeatEnvironment : BaseNLBEnvironment
	{
		public override void StartDevices()
		{
			base.StartDevices();
			StartDatabaseHeartbeatThread();
		}

		private void StartDatabaseHeartbeatThread()
		{
			Task.Run(() => ObjectBuilder.GetInstance<ComponentAvailabilityThread>().Run());
		}
	}
}

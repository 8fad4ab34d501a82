/*
 * Base for NLB environments: subclasses supply the device array, which is started in order and
 * closed in reverse order; a start failure is logged as fatal and rethrown.
 */
using System;
using System.Linq;

using RentaRel.Framework.Log;

using ZeroMQ.Devices;

namespace RentaRel.BusinessPlatform.Workflow.Services.NLB.Devices
{
	internal abstract class BaseNLBEnvironment : IEnvironment
	{
		protected abstract IDevice[] Devices
		{
			get;
		}

		public virtual void StartDevices()
		{
			try
			{
				foreach (var device in Devices)
				{
					device.Start();
				}
			}
			catch (Exception ex)
			{
				Logger.LogFatal("NLB environment initialization error", ex);
				throw;
			}
		}

		public void StopDevices()
		{
			foreach (var device in Devices.Reverse())
			{
				device.Close();
			}
		}
	}
}

/*
 * Exposes start and stop for the NLB. Constructing the service builds the environment and resolves
 * all its devices, and Start and Stop forward to the environment's device methods.
 */
using RentaRel.BusinessPlatform.Workflow.Services.NLB.Devices;
using RentaRel.BusinessPlatform.Workflow.Services.NLB.Devices.Components;
using RentaRel.BusinessPlatform.Workflow.Services.NLB.Services;
using RentaRel.BusinessPlatform.Workflow.Services.Resources.Lang;
using RentaRel.Framework;
using RentaRel.Framework.Data;
using RentaRel.Framework.Log;

namespace RentaRel.BusinessPlatform.Workflow.Services.NLB
{
	public class NLBEnvironmentService
	{
		private readonly NLBEnvironment _nlbEnvironment;

		public NLBEnvironmentService()
		{
			_nlbEnvironment = new NLBEnvironment();
		}

		public void Start()
		{
			_nlbEnvironment.StartDevices();
		}

		public void Stop()
		{
			_nlbEnvironment.StopDevices();
		}
	}
}

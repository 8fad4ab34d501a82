/*
 * Answers a diagnostic info request with a snapshot of this process: its diagnostic entries,
 * machine details and component identity. Machine details are gathered once per handler instance,
 * while diagnostic data and component info are read afresh on every request. The reply reuses the
 * incoming envelope, replacing only its message, and is sent through the socket supplied by the
 * owning device.
 */
using System;
using System.Linq;

using RentaRel.BusinessPlatform.Core.Infrastructure.Communication;
using RentaRel.BusinessPlatform.Core.Infrastructure.Devices.Component;
using RentaRel.BusinessPlatform.Core.Infrastructure.Services;
using RentaRel.BusinessPlatform.Core.Infrastructure.ZmqExtensions;
using RentaRel.BusinessPlatform.Workflow.Services.Diagnostics;
using RentaRel.BusinessPlatform.Workflow.Services.NLB.Messages;
using RentaRel.BusinessPlatform.Workflow.Services.NLB.Services;
using RentaRel.Framework.Environment;

using ZeroMQ;

namespace RentaRel.BusinessPlatform.Workflow.Services.NLB.Handlers
{
	internal class ComponentDiagnosticInfoRequestMessageHandler : IMessageHandler
	{
		/// <summary>
		/// The field initializer runs at construction, so values such as the user name or processor
		/// count reflect that moment, not later requests.
		/// </summary>
		private readonly MachineInfo m_machineInfo = CreateMachineInfo();
		private readonly IDiagnosticService m_diagnosticService;
		private readonly IComponentInfoService m_componentInfoService;
		private readonly ZmqSocket m_socket;

		public ComponentDiagnosticInfoRequestMessageHandler(IDiagnosticService a_diagnosticService, IComponentInfoService a_componentInfoService, ZmqSocket a_socket)
		{
			if (a_diagnosticService == null)
			{
				throw new ArgumentNullException("a_diagnosticService");
			}
			if (a_componentInfoService == null)
			{
				throw new ArgumentNullException("a_componentInfoService");
			}
			if (a_socket == null)
			{
				throw new ArgumentNullException("a_socket");
			}
			m_diagnosticService     = a_diagnosticService;
			m_componentInfoService  = a_componentInfoService;
			m_socket                = a_socket;
		}

		public void Handle(Envelope a_envelope)
		{
			if (a_envelope == null)
			{
				throw new ArgumentNullException("a_envelope");
			}
			// Each diagnostic entry is reduced to its Data value under the same key.
			var data = new ComponentDiagnosticInfo
			{
				DiagnosticData = m_diagnosticService.DiagnosticData.Entries.ToDictionary(pair => pair.Key, pair => pair.Value.Data),
				MachineInfo = m_machineInfo,
				Address = m_componentInfoService.ComponentInfo.Address,
				Name = m_componentInfoService.ComponentInfo.Name,
				ComponentType = m_componentInfoService.ComponentInfo.ComponentType
			};
			// Keeping the envelope leaves its addressing frames in place for the reply.
			a_envelope.Message = new ComponentDiagnosticInfoResponseMessage
			{
				DiagnosticInfo = data
			};
			m_socket.SendEnvelope(a_envelope);
		}

		/// <summary>
		/// Static so it can serve the field initializer; PhysicalMachineName comes from the
		/// framework, the rest from System.Environment.
		/// </summary>
		private static MachineInfo CreateMachineInfo()
		{
			return new MachineInfo
			{
				DotNetVersion = System.Environment.Version.ToString(),
				Is64BitOs = System.Environment.Is64BitOperatingSystem,
				MachineName = System.Environment.MachineName,
				PhysicalMachineName = RentaRel.Framework.Environment.Environment.PhysicalMachineName,
				OsVersion = System.Environment.OSVersion.VersionString,
				ProcessorCount = System.Environment.ProcessorCount,
				UserName = System.Environment.UserName
			};
		}
	}
}

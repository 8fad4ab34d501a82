using System;
using RentaRel.BusinessPlatform.Core.Infrastructure.ZmqExtensions;

namespace RentaRel.BusinessPlatform.Workflow.Services.NLB.Messages
{
    /// <summary>
    /// A component's answer to a diagnostic request, carrying its diagnostic data.
    /// </summary>
    [Serializable]
    public class ComponentDiagnosticInfoResponseMessage : Message
    {
        public ComponentDiagnosticInfo DiagnosticInfo { get; set; }

        public override string ToString()
        {
            return $"{base.ToString()} ({nameof(DiagnosticInfo)}: {DiagnosticInfo?.Name})";
        }
    }
}

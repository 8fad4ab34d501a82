/*
 * Carries a sequence of component diagnostic records. Its text form shows how many there are, and
 * a null sequence counts as zero.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using RentaRel.BusinessPlatform.Core.Infrastructure.ZmqExtensions;

namespace RentaRel.BusinessPlatform.Workflow.Services.NLB.Messages
{
    [Serializable]
    internal class ComponentsDiagnosticResponseMessage : Message
    {
        public IEnumerable<ComponentDiagnosticInfo> Components { get; set; }

        public override string ToString()
        {
            return $"{base.ToString()} ({nameof(Components)}: {Components?.Count() ?? 0})";
        }
    }
}

using System;
using System.Collections.Generic;
using System.Runtime.Serialization;
using RentaRel.BusinessPlatform.Core.Infrastructure.Services;

namespace RentaRel.BusinessPlatform.Workflow.Services.NLB.Messages
{
    /// <summary>
    /// The diagnostic data of one component: its identity, machine and the data of its diagnostic targets by name.
    /// </summary>
    [Serializable]
    [DataContract(Namespace = "http://rentarel.pl/vbp/workflowmodule")]
    public class ComponentDiagnosticInfo
    {
        [DataMember]
        public string Name { get; set; }

        [DataMember]
        public string Address { get; set; }

        [DataMember]
        public ComponentType ComponentType { get; set; }

        [DataMember]
        public MachineInfo MachineInfo { get; set; }

        [DataMember]
        public Dictionary<string, object> DiagnosticData { get; set; }
    }
}

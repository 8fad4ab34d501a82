/*
 * Holds serializable facts about a machine and process: its names, processor count, .NET and OS
 * versions, 64-bit flag and user name. Each is exposed to data-contract serialization under the
 * given namespace.
 */
using System;
using System.Runtime.Serialization;
using RentaRel.BusinessPlatform.Core.Infrastructure.ZmqExtensions;

namespace RentaRel.BusinessPlatform.Workflow.Services.NLB.Messages
{
    [Serializable]
    [DataContract(Namespace = "http://rentarel.example/vbp/workflowmodule")]
    public class MachineInfo
    {
        /// <summary>
        /// A shared placeholder instance whose MachineName is "Unknown". Its other properties keep
        /// their default values: null strings, zero and false.
        /// </summary>
        public static MachineInfo Unknown = new MachineInfo { MachineName = "Unknown" };

        [DataMember]
        public string MachineName { get; set; }
        [DataMember]
        public string PhysicalMachineName { get; set; }
        [DataMember]
        public int ProcessorCount { get; set; }
        [DataMember]
        public string DotNetVersion { get; set; }
        [DataMember]
        public string OsVersion { get; set; }
        [DataMember]
        public bool Is64BitOs { get; set; }
        [DataMember]
        public string UserName { get; set; }

        public override string ToString()
        {
            // Lists all seven properties as name: value pairs separated by commas. Null strings
            // print as empty.
            return $"{nameof(MachineName)}: {MachineName}, {nameof(PhysicalMachineName)}: {PhysicalMachineName}, {nameof(ProcessorCount)}: {ProcessorCount}, {nameof(DotNetVersion)}: {DotNetVersion}, {nameof(OsVersion)}: {OsVersion}, {nameof(Is64BitOs)}: {Is64BitOs}, {nameof(UserName)}: {UserName}";
        }
    }
}

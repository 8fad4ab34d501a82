/*
 * Checks whether the machine meets a minimum processor count and physical memory size, returning
 * one result per check, processors first. A shortfall yields a warning, not an error.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using RentaRel.Framework.Environment.Diagnostics;

namespace RentaRel.BusinessPlatform.Workflow.Services.Diagnostics
{
    /// <summary>
    /// Diagnozuje wymagane zasoby systemowe
    /// </summary>
    public class HardwareCheck : IDiagnosable
    {
        /// <summary>
        /// These initial values are always overwritten, since the only constructor assigns both
        /// fields.
        /// </summary>
        private readonly ushort m_minimumMemorySizeInMB = 512;
        private readonly ushort m_minimumProcessorsCount = 1;

        public HardwareCheck(ushort a_minimumProcessorsCount, ushort a_minimumMemorySizeInMB)
        {
            m_minimumProcessorsCount = a_minimumProcessorsCount;
            m_minimumMemorySizeInMB = a_minimumMemorySizeInMB;
        }

        public IEnumerable<DiagnosticResult> Diagnose()
        {
            var results = new List<DiagnosticResult>();

            CheckMinProcessor(results);
            CheckMinMemorySize(results);

            return results;
        }

        private void CheckMinProcessor(ICollection<DiagnosticResult> results)
        {
            // Environment.ProcessorCount counts logical processors, so for example 4 logical cores
            // satisfy a minimum of 2.
            results.Add(
                Environment.ProcessorCount < m_minimumProcessorsCount
                    ? DiagnosticResult.Warning(
                        @"Processors count diagnosed Failed. Required processors = {0} but now = {1}", m_minimumProcessorsCount,
                        Environment.ProcessorCount)
                    : DiagnosticResult.Ok(@"Processors count diagnosed OK"));
        }

        private void CheckMinMemorySize(ICollection<DiagnosticResult> results)
        {
            // Memory is the sum of the Capacity, in bytes, of every WMI Win32_PhysicalMemory
            // entry, truncated to whole megabytes. Two 2147483648-byte modules give 4294967296
            // bytes, or 4096 MB, which passes a 4000 MB minimum, while one module gives 2048 MB
            // and warns. The query uses System.Management and is Windows-specific.
            const double BYTES_IN_MEGABYTE = 1048576;
            ulong memorySize;
            double sizeInByte = 0;
            using (var searcher = new System.Management.ManagementObjectSearcher("select * from Win32_PhysicalMemory"))
            {
                var information = searcher.Get();
                sizeInByte += information.Cast<System.Management.ManagementObject>()
                    .Sum(val => Convert.ToDouble(val.GetPropertyValue("Capacity")));
                memorySize = (ulong) (sizeInByte/BYTES_IN_MEGABYTE);
            }

            results.Add(
                memorySize < m_minimumMemorySizeInMB
                    ? DiagnosticResult.Warning(
                        @"Memory size diagnosed Failed. Required memory = {0} but now = {1}", m_minimumMemorySizeInMB, memorySize)
                    : DiagnosticResult.Ok(@"Memory size diagnosed OK"));
        }
    }
}

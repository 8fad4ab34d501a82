/*
 * Holds the data that identifies a node and describes its state as stored in the registry.
 * NodeData trims both dates to whole seconds on every assignment. LoadLocal fills the identity
 * fields from the current machine and process, and IsSameIdAs decides whether a stored row belongs
 * to this running process. CmdEventArgs carries one command string to the handlers.
 */
namespace RentaRel.Framework.Environment.Configuration {
using System;
using System.Configuration;
using System.Diagnostics;
using System.Net.NetworkInformation;
using RentaRel.Framework;

/// <summary>
/// NOT tested for multidomains since here we expect a unique machine name + pid.
/// </summary>
public partial class EnvNode {

    public class CmdEventArgs : EventArgs {
        public readonly string Command;
        
        public CmdEventArgs(string a_command) { Command = a_command; }
    }

    public class NodeData {
        /// <summary>
        /// When set, LoadLocal uses the current UTC time rather than the process start time, so
        /// StartDate changes on every refresh.
        /// </summary>
        public static bool UseDateTimeNowAsProcessStartTime;

        public string IP;
        public string HostName;
        public string PID;
        private DateTime? m_startDate;
        public string Status;
        private DateTime? m_statusDate;
        public string PassiveUri;
        public string DirPath;
        public string Command;
        public string Comment;

        public DateTime? StartDate {
            get { return m_startDate; }
            set { m_startDate = TrimDateTime(value); }
        }

        public DateTime? StatusDate {
            get { return m_statusDate; }
            set { m_statusDate = TrimDateTime(value); }
        }

        /// <summary>
        /// Drops the sub-second part and keeps Kind, so 10:15:30.750 becomes 10:15:30; null stays
        /// null.
        /// </summary>
        private static DateTime? TrimDateTime(DateTime? a_dateTime) {
            return a_dateTime == null ? (DateTime?)null : new DateTime(a_dateTime.Value.Year, a_dateTime.Value.Month, a_dateTime.Value.Day, a_dateTime.Value.Hour, a_dateTime.Value.Minute, a_dateTime.Value.Second, a_dateTime.Value.Kind);
        }

        internal void LoadLocal() {
            IP = GetFirstActiveIP();
            HostName = Environment.MachineName;
            using (var p = Process.GetCurrentProcess()) {
                //https://msdn.microsoft.com/en-us/library/system.appdomain.id.aspx says "A domain's domain identifier is not unique."
                PID = p.Id + "/" + AppDomain.CurrentDomain.Id;
                StartDate = UseDateTimeNowAsProcessStartTime ? DateTime.UtcNow : p.StartTime.ToUniversalTime();
                // Turns the drive colon into '$' to form an administrative-share style path, so
                // base directory C:\App\ on host SRV1 gives \\SRV1\C$\App\.
                DirPath = @"\\" + HostName + "\\" + AppDomain.CurrentDomain.BaseDirectory.Replace(':', '$');
            }
        }

        /// <summary>
        /// Identity is the host (or the IP when the host is null), the PID string, and the start
        /// date compared with milliseconds removed. Two null start dates also match.
        /// </summary>
        public bool IsSameIdAs(NodeData a_other) {
            return (HostName ?? IP) == (a_other.HostName ?? a_other.IP) && PID == a_other.PID
                   && (((StartDate == null && a_other.StartDate == null) ||
                        (StartDate != null && a_other.StartDate != null
                         && (StartDate.Value.AddMilliseconds(-StartDate.Value.Millisecond) == a_other.StartDate.Value.AddMilliseconds(-a_other.StartDate.Value.Millisecond)))
                       ));
        }

        public string IdToString() {
            return "Host: " + (HostName ?? IP) + ", PID: " + PID + " started at " + (StartDate == null ? "?" : StartDate.Value.ToString("G", System.Globalization.CultureInfo.InvariantCulture));
        }
    }
}

}

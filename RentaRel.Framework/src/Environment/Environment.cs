/*
 * Collects diagnostic facts about the machine, operating system, process, identity and current web
 * request. Machine name, OS, CPU and board text come from WMI queries, each computed once and
 * cached in a static field. When WMI fails they fall back to System.Environment values or an empty
 * string. AdditionalInfo builds a new NameValueCollection on every call and wraps most probes in
 * TryGetValue, so a failing probe yields null or "N/A" instead of an exception. Version can be set
 * explicitly; otherwise it is read from assembly attributes and then cached.
 */
using System;
using System.Collections.Specialized;
using System.Diagnostics;
using System.Globalization;
using System.Linq;
using System.Management;
using System.Reflection;
using System.Runtime;
using System.Runtime.InteropServices;
using System.Security.Principal;
using System.Threading;
using System.Web;
using Microsoft.VisualBasic.Devices;

namespace RentaRel.Framework.Environment
{
    using E=System.Environment;

    /// <summary>
    /// Contains information about current application and environment
    /// </summary>
    public static class Environment
    {
        /// <summary>
        /// A single shared instance; AdditionalInfo reads its physical memory figures.
        /// </summary>
        public static ComputerInfo ComputerInfo { get; } = new ComputerInfo();

        /// <summary>
        /// A snapshot of a Windows identity, taken so the values stay usable after the source
        /// identity is disposed.
        /// </summary>
        public sealed class SystemIdentity
        {
            public bool IsGuest { get; }
            public bool IsSystem { get; }
            public bool IsAnonymous { get; }
            public bool IsAuthenticated { get; }
            public bool IsAdministrator { get; }
            public string Name { get; }
            public SecurityIdentifier User { get; }

            public SystemIdentity(WindowsIdentity a_identity)
            {
                IsGuest = a_identity.IsGuest;
                IsSystem = a_identity.IsSystem;
                IsAnonymous = a_identity.IsAnonymous;
                IsAuthenticated = a_identity.IsAuthenticated;
                Name = a_identity.Name;
                User = a_identity.User;
                // Administrator is decided by a role check on a principal built from the
                // identity's token, not by the account name.
                IsAdministrator = new WindowsPrincipal(a_identity).IsInRole(WindowsBuiltInRole.Administrator);
            }

            /// <summary>
            /// Produces "Name &lt;SID&gt;" and appends " (Administrator)" when the role check
            /// passed.
            /// </summary>
            public override string ToString()
            {
                return string.Format(
                    "{0} <{1}>{2}",
                    Name,
                    User,
                    IsAdministrator
                    ? " (Administrator)"
                    : string.Empty
                );
            }
        }

        /// <summary>
        /// A null cache field (0 for the process id) means "not computed yet"; the first read of
        /// the matching public property fills it.
        /// </summary>
        static string Sm_domainMachineName = null;
        static string Sm_physicalMachineName = null;
        static string Sm_osInfo = null;
        static string Sm_cpuInfo = null;
        static string Sm_boardInfo = null;
        static int Sm_currentProcessId;
        static string Sm_version;

        /// <summary>
        /// Returns the Name of the first Win32_ComputerSystem row; a query failure or an empty
        /// result falls back to Environment.MachineName.
        /// </summary>
        private static string GetPhysicalMachineName()
        {
            try {
                using (var searcher = new ManagementObjectSearcher("root\\CIMV2", "SELECT Name FROM Win32_ComputerSystem")) {
                    foreach (ManagementObject mo in searcher.Get()) {
                        return mo["Name"].ToString().Trim();
                    }
                }
            }
            catch {
            }

            return E.MachineName;
        }

        /// <summary>
        /// Example: machine "PC1" in domain "corp" gives "PC1.corp". Outside a domain, or on
        /// failure, it returns the bare machine name.
        /// </summary>
        private static string GetDomainMachineName()
        {
            try {
                using (var searcher = new ManagementObjectSearcher("root\\CIMV2", "SELECT PartOfDomain,Domain FROM Win32_ComputerSystem")) {
                    foreach (ManagementObject mo in searcher.Get()) {
                        if ((bool)mo["PartOfDomain"]) {
                            return E.MachineName + '.' + mo["Domain"].ToString().Trim();
                        }
                    }
                }
            }
            catch {
            }
            return E.MachineName;
        }

        private static string GetOsInfo()
        {
            try {
                using (var searcher = new ManagementObjectSearcher("root\\CIMV2", "SELECT Caption,OSArchitecture,OSLanguage,Version,CSDVersion FROM Win32_OperatingSystem")) {
                    foreach (ManagementObject mo in searcher.Get()) {
                        var caption = mo["Caption"];
                        var architecture = mo["OSArchitecture"];
                        var language = mo["OSLanguage"];
                        try {
                            // OSLanguage is a numeric locale id; if it maps to no culture, the raw
                            // number is kept and printed as is.
                            language = CultureInfo.GetCultureInfo((int)(uint)language).TwoLetterISOLanguageName.ToUpper();
                        }
                        catch {
                        }
                        var build = $"({mo["Version"]})";
                        var sp = mo["CSDVersion"];
                        // FormatInfo drops a null or blank service pack, so systems without one
                        // give "Caption Language Architecture (Version)".
                        return FormatInfo(caption, sp, language, architecture, build);
                    }
                }
            }
            catch {
            }
            return E.OSVersion.VersionString;
        }

        private static string GetCPUInfo()
        {
            try {
                //grouping by name fixes
                //stackoverflow.com/questions/25787118/while-using-win32-processor-to-read-processor-count-shows-different-processors
                using (var searcher = new ManagementObjectSearcher("root\\CIMV2", "SELECT Name FROM Win32_Processor")) {
                    // Identical processor names are counted together: two rows named "X" give "2x
                    // X", and distinct names are joined with ", ".
                    return string.Join(
                        ", ",
                        (from mo in searcher.Get().OfType<ManagementObject>() select mo["Name"].ToString().Trim())
                            .GroupBy(a => a)
                            .Select(a => new { a.Key, CPUs = a.Count() })
                            .Select(a => a.CPUs == 1 ? a.Key : string.Format("{0}x {1}", a.CPUs, a.Key))
                    );
                }
            }
            catch {
            }
            // This fallback can return null when the variable is not set.
            try {
                return E.GetEnvironmentVariable("PROCESSOR_IDENTIFIER");
            }
            catch {
            }
            return string.Empty;
        }

        private static string GetBoardInfo()
        {
            try {
                using (var searcher = new ManagementObjectSearcher("root\\CIMV2", "SELECT Manufacturer,Product FROM Win32_BaseBoard")) {
                    foreach (ManagementObject mo in searcher.Get()) {
                        var manufacturer = mo["Manufacturer"];
                        var product = mo["Product"];
                        return FormatInfo(manufacturer, product);
                    }
                }
            }
            catch {
            }
            return string.Empty;
        }

        private static int GetCurrentProcessId()
        {
            // The Process object is disposed after reading the id, so no handle is held.
            using (var process = Process.GetCurrentProcess())
                return process.Id;
        }

        /// <summary>
        /// Trims each argument and joins the non-empty ones with single spaces; e.g. ("A ", null, "
        /// ", "B") gives "A B".
        /// </summary>
        private static string FormatInfo(params object[] a_params)
        {
            return string.Join(" ", a_params.Select(s => data(s)).Where(s => !string.IsNullOrEmpty(s)));
            string data(object s)
            {
                if (s == null) {
                    return null;
                }
                return s.ToString().Trim();
            }
        }

        public static string PhysicalMachineName => Sm_physicalMachineName ?? (Sm_physicalMachineName = GetPhysicalMachineName());
        public static string DomainMachineName => Sm_domainMachineName ?? (Sm_domainMachineName = GetDomainMachineName());
        public static string OperatingSystem => Sm_osInfo ?? (Sm_osInfo = GetOsInfo());
        public static string CPU => Sm_cpuInfo ?? (Sm_cpuInfo = GetCPUInfo());
        public static string Board => Sm_boardInfo ?? (Sm_boardInfo = GetBoardInfo());
        /// <summary>
        /// The process id uses 0 as its "not cached" marker instead of null.
        /// </summary>
        public static int CurrentProcessId => Sm_currentProcessId == 0 ? (Sm_currentProcessId = GetCurrentProcessId()) : Sm_currentProcessId;

        public static string Version
        {
            // Without an explicit value, the entry assembly is used, or the calling assembly when
            // there is none. GetVersion then stores the result, so later reads hit the cache.
            get => Sm_version ?? GetVersion(Assembly.GetEntryAssembly() ?? Assembly.GetCallingAssembly());
            set => Sm_version = value;
        }

        /// <summary>
        /// Takes the file version first, then the informational version, then the assembly name's
        /// version. Any call overwrites the cached Version, even for an unrelated assembly.
        /// </summary>
        public static string GetVersion(Assembly a_assembly)
        {
            var file = a_assembly.GetCustomAttribute<AssemblyFileVersionAttribute>();
            var info = a_assembly.GetCustomAttribute<AssemblyInformationalVersionAttribute>();
            var value = file?.Version ?? info?.InformationalVersion ?? a_assembly.GetName().Version.ToString();
            Sm_version = value;
            return value;
        }

        public static string Name { get; set; }

        /// <summary>
        /// Each read takes a fresh snapshot of the current Windows identity and disposes the
        /// identity afterwards.
        /// </summary>
        public static SystemIdentity OSIdentity
        {
            get
            {
                using (var identity = WindowsIdentity.GetCurrent()) {
                    return new SystemIdentity(identity);
                }
            }
        }

        [DllImport("user32.dll", CharSet = CharSet.Auto)]
        static extern int GetSystemMetrics(int nIndex);

        /// <summary>
        /// Only the lowest bit of the GetSystemMetrics result is tested for the remote-session
        /// flag.
        /// </summary>
        private static bool TerminalServerSession => (GetSystemMetrics(SM_REMOTESESSION) & 0x1) != 0;

        public static NameValueCollection AdditionalInfo
        {
            get
            {
                var domain = AppDomain.CurrentDomain;
                var thread = Thread.CurrentThread;
                using (var process = Process.GetCurrentProcess()) {
                    // Outside a web request this is null, and the request-based entries below
                    // become null rather than "N/A".
                    var request = TryGetValue(() => HttpContext.Current?.Request);
                    var info = new NameValueCollection();
                    info.Add("Machine", TryGetValue(() => PhysicalMachineName));
                    info.Add("BaseDir", TryGetValue(() => domain.BaseDirectory));
                    info.Add("CacheDir", TryGetValue(() => domain.SetupInformation.CachePath));
                    info.Add("Timestamp", DateTime.UtcNow.ToString("o", CultureInfo.InvariantCulture));
                    info.Add("Domain", TryGetValue(() => domain.FriendlyName));
                    info.Add("Version", Version);
                    info.Add("Environment", Name);
                    info.Add("Thread", thread.ManagedThreadId.ToString());
                    info.Add("Principal", TryGetValue(() => Thread.CurrentPrincipal.Identity.Name));
                    info.Add("Culture", TryGetValue(() => thread.CurrentCulture.Name + ", UI: " + thread.CurrentUICulture.Name));
                    info.Add("OSIdentity", TryGetValue(() => OSIdentity.ToString()));
                    info.Add("SessionID", TryGetValue(() => HttpContext.Current?.Session?.SessionID));
                    // Lambdas that return a string bind to the non-generic TryGetValue (C# prefers
                    // it over the generic one), so their failures show as "N/A". This overload
                    // returns null for a missing request and "N/A" only when the lambda throws.
                    info.Add("RequestUrl", TryGetValue(request, r => r.HttpMethod + " " + r.Url?.OriginalString, "N/A"));
                    // The forwarded-for header is preferred over the host name, so requests
                    // through a proxy show the client side.
                    info.Add("UserAgent", TryGetValue(request, r => r.UserAgent + " @ " + (r.ServerVariables["HTTP_X_FORWARDED_FOR"] ?? r.UserHostName), "N/A"));
                    info.Add("Cmd", E.CommandLine);
                    info.Add("Process", TryGetValue(() => process.Id.ToString()));
                    info.Add("Uptime", TryGetValue(() =>
                    {
                        var utcNow = DateTime.UtcNow;
                        return utcNow.Subtract(process.StartTime.ToUniversalTime()).ToString("c", CultureInfo.InvariantCulture);
                    }));
                    info.Add("Priority", TryGetValue(() => process.PriorityClass.ToString()));
                    // Mode, Version, Environment and Cmd are not wrapped in TryGetValue, so a
                    // failure there propagates to the caller.
                    info.Add("Mode", (E.Is64BitProcess ? "64-bit" : "32-bit") + " (" + (E.UserInteractive ? "interactive" : "background") + (TerminalServerSession ? " @ remote session" : string.Empty) + ")");
                    // Memory is converted from bytes to GB by dividing by 1024 three times, and
                    // the working set to MB by dividing twice.
                    info.Add("Memory", TryGetValue(() => string.Format("{0:N2} / {1:N2}GB ~ {2:N2}MB, GC: {3}", ComputerInfo.AvailablePhysicalMemory / 1024.0 / 1024.0 / 1024.0, ComputerInfo.TotalPhysicalMemory / 1024.0 / 1024.0 / 1024.0, E.WorkingSet / 1024.0 / 1024.0, GCSettings.IsServerGC ? "Server" : "Workstation")));
                    // Average CPU share since process start across all cores; e.g. 30 s of CPU
                    // time over 60 s of uptime on 2 cores gives 100*30/2/60 = 25%.
                    info.Add("CPU", TryGetValue(() => string.Format("{0} ~ {1:N2}%", CPU, 100.0 * process.TotalProcessorTime.Ticks / E.ProcessorCount / DateTime.UtcNow.Subtract(process.StartTime.ToUniversalTime()).Ticks)));
                    info.Add("System", OperatingSystem + " @ " + Board);
                    return info;
                }
            }
        }

        const int SM_REMOTESESSION = 0x1000;

        /// <summary>
        /// Returns null when the target is null, and a_default only when the provider throws.
        /// </summary>
        private static string TryGetValue<T>(T a_target, Func<T, string> a_provider , string a_default= "N/A") where T : class
        {
            try {
                return a_target is null ? null : a_provider(a_target);
            }
            catch {
                return a_default;
            }                     
        }

        /// <summary>
        /// Used for non-string results such as the request object; returns null on any exception.
        /// </summary>
        private static T TryGetValue<T>(Func<T> a_provider) where T : class
        {
            try {
                return a_provider();
            }
            catch {
                return null;
            }
        }

        private static string TryGetValue(Func<string> a_provider)
        {
            try {
                return a_provider();
            }
            catch {
                return "N/A";
            }
        }
    }
}

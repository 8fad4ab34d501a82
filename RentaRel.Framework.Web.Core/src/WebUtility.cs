/*
 * Caches, per assembly name, the version, CSS folder, release folder and file timestamp found by
 * loading the assembly and scanning its exported types. It also rewrites resource paths to insert
 * CSS and release folders. GetAssembly fills the cache lazily, and RemoveAssembly evicts an entry
 * so the next GetAssembly call rebuilds it. The application path is computed once and kept for the
 * life of the process.
 */
namespace RentaRel.Framework.Web.Core
{
    using System;
    using System.Collections.Concurrent;
    using System.IO;
    using System.Reflection;
    using System.Web;

    using RentaRel.Framework.Web.Core.WebControls;

    /// <summary>
    /// WebUtility class
    /// </summary>
    public sealed class WebUtility
    {
        private static Type ResourceVersionType = typeof(IResourceVersion);
        
        private WebUtility()
        {
        }

        /// <summary>
        /// Get AppPath
        /// </summary>
        public static string AppPath
        {
            get
            {
                // Needs a live HttpContext on the first call. The trailing slash is trimmed, so a
                // root application yields an empty string and callers can append "/x".
                if (m_AppPath == null)
                {
                    m_AppPath = HttpContext.Current.Request.ApplicationPath.TrimEnd(new[] {
                        '/'
                    });
                }
                return m_AppPath;
            }
        }
        private static string m_AppPath;

        /// <summary>
        /// Remove assembly from cache
        /// </summary>
        /// <param name="a_AssemblyName">Assembly Name</param>
        public static void RemoveAssembly(string a_AssemblyName)
        {
            AssemblyConfig nAssemblyConfig;
            cacheAssembly.TryRemove(a_AssemblyName, out nAssemblyConfig);
        }

        /// <summary>
        /// Keyed by the exact name passed to GetAssembly, so two spellings of one assembly get
        /// separate entries.
        /// </summary>
        static ConcurrentDictionary<string, AssemblyConfig> cacheAssembly = new ConcurrentDictionary<string, AssemblyConfig>();

        public static AssemblyConfig GetAssembly(string a_AssemblyName)
        {
            // Under concurrent calls GetOrAdd may run this factory more than once for a key, but
            // it stores and returns only one result.
            return cacheAssembly.GetOrAdd(a_AssemblyName, (a) =>
            {
                var result = new AssemblyConfig();
                result.Assembly = Assembly.Load(a);
                bool bFind = false;
                // Each exported type that implements one of the three interfaces is created
                // through its parameterless constructor. If several types match the same
                // interface, the last one scanned wins.
                foreach (Type eType in result.Assembly.GetExportedTypes())
                {
                    if (ResourceVersionType.IsAssignableFrom(eType))
                    {
                        IResourceVersion pResourceVersion = (IResourceVersion)Activator.CreateInstance(eType);
                        result.Version = pResourceVersion.Version;
                        bFind = true;
                    }
                    if (m_CssFolder.IsAssignableFrom(eType))
                    {
                        result.DynamicCssFolder = (ICssFolder)Activator.CreateInstance(eType);
                    }
                    if (m_ReleaseContentFolder.IsAssignableFrom(eType))
                    {
                        IReleaseContentFolder pReleaseContentFolder = (IReleaseContentFolder)Activator.CreateInstance(eType);
                        result.ReleaseContentFolder = pReleaseContentFolder.ReleaseContentFolder;
                    }
                }
                // The assembly's own version number is used only when no IResourceVersion type was
                // found.
                if (!bFind)
                {
                    if (result.Assembly.GetName().Version is Version pVersion)
                    {
                        result.Version = pVersion.ToString();
                    }
                }

                // CodeBase is a file URL; stripping the scheme prefix leaves a local path whose
                // last write time is recorded.
                FileInfo fileInfo = new FileInfo(result.Assembly.CodeBase.Replace("file:///", ""));
                result.AssemblyLastModified = fileInfo.LastWriteTime;
                return result;
            });
        }

        private static Type m_CssFolder = typeof(ICssFolder);
        private static Type m_ReleaseContentFolder = typeof(IReleaseContentFolder);

        public static string MapCssFolder(string a_strCss, string a_strCssFolder)
        {
            if (string.IsNullOrEmpty(a_strCssFolder))
            {
                return a_strCss;
            }
            // For "x/Css/a.css" and the folder "blue", the result is "x/Css/blue/a.css". A path
            // that already contains "/Css/blue/", in any letter case, is returned unchanged.
            string strTemp = string.Format("/Css/{0}/", a_strCssFolder);
            if (a_strCss.IndexOf(strTemp, StringComparison.OrdinalIgnoreCase) > -1)
            {
                return a_strCss;
            }
            return a_strCss.Replace("/Css/", strTemp);
        }


        public static string MapReleasFolder(string a_strRealeasFolder, string a_strPath, string a_Folder)
        {
            if (!string.IsNullOrEmpty(a_strRealeasFolder) && !string.IsNullOrEmpty(a_Folder))
            {
                // Prefixes every occurrence of a_Folder with the release folder: with the folder
                // "/Scripts" and the release folder "/r1", "/Scripts/a.js" becomes
                // "/r1/Scripts/a.js". If either value is empty, the path is returned unchanged.
                return a_strPath.Replace(a_Folder, a_strRealeasFolder + a_Folder);
            }
            return a_strPath;
        }
    }
}

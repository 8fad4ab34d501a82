/*
 * Base HTTP handler that serves resources with 30-day browser caching and a short server-side
 * cache. ProcessRequest takes the last-modified time from the file on disk, or from the resource
 * assembly when no file exists. It builds a cache key from the path, the query string and that
 * time, then calls the virtual hooks in order: SetContentType, Process on a cache miss,
 * CanAddToCache, Compress and Write. Static helpers map paths to manifest resource names, read
 * embedded resources, and clear this class's cache entries.
 */
using System;
using System.IO;
using System.Web;
using System.Web.SessionState;
using RentaRel.BusinessPlatform.Common.Web.Utility;
using RentaRel.Framework;
using RentaRel.Framework.Validation.Format;
using RentaRel.VersionServer;

namespace RentaRel.BusinessPlatform.Common.Web.HttpHandler
{
    public class BaseHandler : IHttpHandler, IReadOnlySessionState
    {
        private  string m_CurrentAssembly;
        /// <summary>
        /// Assembly named by the dll query parameter, or the module's own otherwise; kept in the
        /// field after the first read.
        /// </summary>
        public string CurrentAssembly
        {
            get
            {
                if (m_CurrentAssembly == null)
                {
                    m_CurrentAssembly = HttpContext.Current.Request.QueryString["dll"];
                    if (m_CurrentAssembly == null)
                        m_CurrentAssembly = ResourceVersion.ModuleName;
                }
                return m_CurrentAssembly;
            }
        }
        private const string HTTP_HEADER_IF_MODIFIED_SINCE = "HTTP_IF_MODIFIED_SINCE";
        /// <summary>
        /// Every server cache key starts with this prefix, and ClearWebResourceCache relies on it
        /// to find those keys.
        /// </summary>
        public const string CACHE_RESOURCE_PREFIX = "QUAVAZO_WEB";

        public bool IsReusable
        {
            get { return false; }
        }

        private string m_Path;
        public string Path
        {
            get
            {
                if (m_Path == null)
                    m_Path = HttpContext.Current.Request.Path;
                return m_Path;
            }
        }
        private string m_AppPath;
        public string AppPath
        {
            get
            {
                if (m_AppPath == null)
                    m_AppPath = HttpContext.Current.Request.ApplicationPath.TrimEnd('/');
                return m_AppPath;
            }
        }


        private string m_RealPath;
        public virtual string RealPath
        {
            get
            {
                if (m_RealPath == null)
                    m_RealPath = HttpContext.Current.Server.MapPath(Path);
                return m_RealPath;
            }
        }
        private bool? m_FileExist = null;
        public bool FileExist
        {
            get
            {
                if (!m_FileExist.HasValue)
                    m_FileExist = File.Exists(RealPath);
                return m_FileExist.Value;
            }
        }

        public void ProcessRequest(HttpContext context)
        {
            // The lazily cached path values are cleared so they are worked out again for this
            // request.
            m_AppPath = null;
            m_Path = null;
            m_RealPath = null;
            m_FileExist = null;

            // The last-modified stamp, formatted to the second, is part of the key, so a changed
            // file or assembly leads to a new entry. Path /app/a.css with query v=1 gives
            // QUAVAZO_WEB/app/a.cssv=1 followed by the 14-digit stamp.
            var LastModify = GetLastModifiedDate(FileExist, RealPath, this.CurrentAssembly);

            string LastModyString = LastModify.ToString("yyyyMMddHHmmss");
            var key = GetCacheName(Path + context.Request.QueryString?.ToString(), LastModyString);

            // Browsers and proxies may keep the response as public content for 30 days (2,592,000
            // seconds).
            context.Response.Cache.SetExpires(DateTime.UtcNow.AddDays(30));
            context.Response.Cache.AppendCacheExtension("max-age=" + TimeSpan.FromDays(30).TotalSeconds);
            context.Response.CacheControl = HttpCacheability.Public.ToString();

            SetContentType(context);

            object objRet ;
            bool bAddToCashe = false;

            // A null result from Process means nothing is cached and nothing is written.
            objRet = context.Cache[key];
            if (objRet == null)
            {
                objRet = Process(context);
                bAddToCashe = true;
            }

            if (objRet != null)
            {
                if (bAddToCashe && CanAddToCache(context, objRet))
                {
                    // Entries slide out after two minutes without access and have low priority, so
                    // memory pressure can evict them sooner.
                    context.Cache.Add(key, objRet, null,
                        System.Web.Caching.Cache.NoAbsoluteExpiration,
                        TimeSpan.FromMinutes(2), System.Web.Caching.CacheItemPriority.Low,
                        null);
                }
                Compress(context);
                Write(context, objRet);
            }
        }

        /// <summary>
        /// The defaults do nothing, allow caching and return no content, so a subclass must
        /// override Process for anything to be written.
        /// </summary>
        public virtual void SetContentType(HttpContext a_context) { }
        public virtual void Write(HttpContext a_context, object a_value) { }
        public virtual bool CanAddToCache(HttpContext a_context, object a_value) { return true; }
        public virtual object Process(HttpContext a_context) { return null; }
        public virtual void Compress(HttpContext a_context) { }

        /// <summary>
        /// Uses the file's last write time when the file exists, otherwise the AssemblyLastModified
        /// of the assembly WebUtility returns for the given name.
        /// </summary>
        private static DateTime GetLastModifiedDate(bool a_FileExists, string a_RealPath, string a_CurrentAssembly)
        {
            if (a_FileExists)
            {
                var rfile = new FileInfo(a_RealPath);
                return rfile.LastWriteTime;
            }
            else
            {
                var oFileInfo = WebUtility.GetAssembly(a_CurrentAssembly);
                return oFileInfo.AssemblyLastModified;
            }

        }

        private static string GetCacheName(string a_strPath, string a_strLastMody)
        {
            return CACHE_RESOURCE_PREFIX + a_strPath + a_strLastMody;
        }

        /// <summary>
        /// Maps a virtual path to a manifest resource name. The application path is replaced by the
        /// assembly name, then slashes become dots and hyphens become underscores. With
        /// ApplicationPath /app, path /app/scripts/my-file.js and assembly Mod, the result is
        /// Mod.scripts.my_file.js. At the root the assembly name is prefixed instead. Every
        /// occurrence of the application path is replaced, not only the leading one.
        /// </summary>
        protected static string GetResourcePath(string a_path, string a_AssemblyName)
        {
            string applicationPath = HttpContext.Current.Request.ApplicationPath.TrimEnd('/');

            if (!string.IsNullOrEmpty(applicationPath))
                return a_path.Replace(applicationPath, a_AssemblyName).Replace('/', '.').Replace('-', '_');
            else
                return (a_AssemblyName + a_path).Replace('/', '.').Replace('-', '_');
        }

        /// <summary>
        /// Returns null when the assembly has no resource with that name.
        /// </summary>
        public static Stream GetResourceStrem(string a_resourceName , string a_AssemblyName)
        {
            System.Reflection.Assembly assembly = WebUtility.GetAssembly(a_AssemblyName).Assembly;
            Stream resourceStream = assembly.GetManifestResourceStream(a_resourceName);
            return resourceStream;
        }

        public static void ClearWebResourceCache()
        {
            // Removes each cache entry whose key starts with CACHE_RESOURCE_PREFIX and leaves
            // other entries alone.
            System.Collections.IDictionaryEnumerator enumerator = HttpContext.Current.Cache.GetEnumerator();
            while (enumerator.MoveNext())
            {
                if (enumerator.Key.ToString().IndexOf(CACHE_RESOURCE_PREFIX, StringComparison.Ordinal) == 0)
                    HttpContext.Current.Cache.Remove(enumerator.Key.ToString());
            }
        }

        /// <summary>
        /// Decodes the resource with FUtility.Win1250 and returns null when the resource is
        /// missing.
        /// </summary>
        protected static string UnpackEmbeddedResourceToString(string a_resourceName, string a_AssemblyName)
        {
            string s = null;
            using (Stream resourceStream = GetResourceStrem(a_resourceName, a_AssemblyName))
            {
                if (resourceStream != null)
                {
                    using (StreamReader streamReader = new StreamReader(resourceStream, FUtility.Win1250))
                    {
                        s = streamReader.ReadToEnd();
                    }
                }
            }
            return s;
        }

        /// <summary>
        /// Allocates the stream's full length and fills it with a single Read call; returns null
        /// when the resource is missing.
        /// </summary>
        protected static byte[] UnpackEmbeddedResourceToByte(string a_resourceName, string a_AssemblyName)
        {
            byte[] bytes = null;
            using (Stream resourceStream = GetResourceStrem(a_resourceName, a_AssemblyName))
            {
                if (resourceStream != null)
                {
                    bytes = new byte[resourceStream.Length];
                    resourceStream.Read(bytes, 0, bytes.Length);
                }
            }
            return bytes;
        }

     }
}

/*
 * Helpers for building web resource paths. AppPath caches the application path. GetAssembly builds
 * an AssemblyConfig for each assembly by reflection and caches it until RemoveAssembly is called.
 * The MapCssFolder and MapReleasFolder methods rewrite paths to insert a CSS or release subfolder.
 * GetVirtualPathForImageId builds an image path from the version server and adds a short MD5 of
 * the image content as a cache-busting query value.
 */
using RentaRel.Framework;
using System;
using System.IO;
using System.Collections.Concurrent;
using System.Reflection;
using System.Web;
using RentaRel.BusinessPlatform.Common.Web.Configuration;
using System.Security.Cryptography;
using RentaRel.VersionServer;

namespace RentaRel.BusinessPlatform.Common.Web.Utility
{
    public static class WebUtility
    {
        private static readonly Type ResourceVersionType = typeof(IResourceVersion);
        private static readonly ConcurrentDictionary<string, AssemblyConfig> CacheAssembly = new ConcurrentDictionary<string, AssemblyConfig>();
        private static readonly Type CSSFolder = typeof(ICssFolder);
        private static readonly Type ReleaseContentFolder = typeof(IReleaseContentFolder);
        /// <summary>
        /// Filled on the first AppPath access and then reused for the process lifetime, so that
        /// first access needs a current request.
        /// </summary>
        private static string Sm_appPath = null;
        public static string AppPath
        {
            get
            {
                // Drops the trailing slash, so "/app/" becomes "/app" and the site root "/"
                // becomes "".
                return Sm_appPath ?? (Sm_appPath = HttpContext.Current.Request.ApplicationPath.TrimEnd('/'));
            }
        }

        /// <summary>
        /// Removing the entry makes the next GetAssembly call load and inspect the assembly again.
        /// </summary>
        public static void RemoveAssembly(string assemblyName)
        {
            AssemblyConfig assemblyConfig;
            CacheAssembly.TryRemove(assemblyName, out assemblyConfig);
        }
        public static AssemblyConfig GetAssembly(string assemblyName)
        {
            // GetOrAdd can run the factory more than once under concurrency, but only one
            // resulting AssemblyConfig is kept and returned.
            return CacheAssembly.GetOrAdd(assemblyName, new Func<string, AssemblyConfig>(a =>
            {
                var ac = new AssemblyConfig { Assembly = Assembly.Load(a) };
                var wasResourceVersion = false;
                // Each exported type assignable to one of the three interfaces is created with its
                // parameterless constructor; when several types implement the same interface, the
                // last one enumerated sets the value.
                foreach (var t in ac.Assembly.GetExportedTypes())
                {
                    if (ResourceVersionType.IsAssignableFrom(t))
                    {
                        ac.Version = ((IResourceVersion)Activator.CreateInstance(t)).Version;
                        wasResourceVersion = true;
                    }

                    if (CSSFolder.IsAssignableFrom(t))
                    {
                        ac.DynamicCssFolder = (ICssFolder)Activator.CreateInstance(t);
                    }

                    if (ReleaseContentFolder.IsAssignableFrom(t))
                    {
                        ac.ReleaseContentFolder = ((IReleaseContentFolder)Activator.CreateInstance(t)).ReleaseContentFolder;
                    }
                }
                // The assembly's version is read only when no IResourceVersion type was found.
                if (!wasResourceVersion)
                {
                    ac.Version = ac.Assembly.GetName().Version.ToString();
                }

                var fi = new FileInfo(ac.Assembly.CodeBase.Replace("file:///", ""));
                ac.AssemblyLastModified = fi.LastWriteTime;
                return ac;
            }));
        }
        public static string MapCssFolder(string css, string cssFolder)
        {
            // An empty folder name leaves the path unchanged.
            if (string.IsNullOrEmpty(cssFolder))
            {
                return css;
            }

            var newCssFolder = "/Content/" + cssFolder + "/";
            // For example, css "/Content/site.css" with cssFolder "dark" becomes
            // "/Content/dark/site.css". A path that already contains "/Content/dark/" in any
            // letter case is returned as is. Otherwise Replace, which is case-sensitive, rewrites
            // every "/Content/".
            if (css.IndexOf(newCssFolder, StringComparison.OrdinalIgnoreCase) <= -1)
            {
                return css.Replace("/Content/", newCssFolder);
            }

            return css;
        }
        public static string MapReleasFolder(string realeasFolder, string path, string folder)
        {
            if (string.IsNullOrEmpty(realeasFolder) || string.IsNullOrEmpty(folder))
            {
                return path;
            }

            // For example, path "/Scripts/app.js", folder "/Scripts" and realeasFolder "/rel" give
            // "/rel/Scripts/app.js"; every occurrence of folder is prefixed.
            return path.Replace(folder, realeasFolder + folder);
        }

        public static string GetVirtualPathForImageId(Guid imageId)
        {
            var versionServerService = ObjectBuilder.GetInstance<IVersionServerService>();
            var imageValue = versionServerService.GetValidContent<byte[]>((VersionId)imageId);
            var fileExtension = versionServerService.GetVersionType(imageId);

            // The query value is the first 8 hex characters of the content hash, so new image
            // content produces a new URL and stale cached copies are bypassed.
            return $"~/Images/UserDynamicImages/{imageId}.{fileExtension}?v={GetImageHash(imageValue).Substring(0, 8)}";
        }

        private static string GetImageHash(byte[] byteBuffer)
        {
            using (var md5 = MD5.Create())
            {
                using (var byteStream = new MemoryStream(byteBuffer))
                {
                    // Produces the 32-character lowercase hex form of the MD5 digest, with the
                    // dashes from BitConverter removed.
                    return BitConverter.ToString(md5.ComputeHash(byteStream)).Replace("-", "").ToLower();
                }
            }
        }

    }
}

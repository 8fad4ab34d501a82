using System;
using System.Diagnostics;
using System.Web;

namespace RentaRel.Framework.Web.Core.WebControls
{
    /// <summary>
    /// Supports versioning of resources, using assembly version.
    /// </summary>
    /// <example>
    /// Get the AssemblyVersion
    /// <code>
    /// System.Diagnostics.Debug.WriteLine(ResourceVersion.AssemblyVersion);
    /// </code>
    /// </example>
    public sealed class ResourceVersion
    {
        #region ResourceVersion constructor
        /// <summary>
        /// Prevents a default instance of the ResourceVersion class from being created.
        /// </summary>
        private ResourceVersion()
        {
            // prevent anyone from creating an instance of this class
        }
        #endregion

        #region AssemblyVersion property
        /// <summary>
        /// Lazily computed and never reset; the first result is kept.
        /// </summary>
        private static string m_strAssemblyVersion;
        /// <summary>
        /// Gets the assembly version string.
        /// </summary>
        public static string AssemblyVersion
        {
            get
            {
                if (String.IsNullOrEmpty(m_strAssemblyVersion))
                {
                    m_strAssemblyVersion = InitializeAssembyVersion();
                }
                return m_strAssemblyVersion;
            }
        }
        #endregion

        #region GetAssemblyVersionText method

        /// <summary>
        /// Gets the assembly version text.
        /// </summary>
        /// <param name="a_assembly">The assembly.</param>
        /// <returns>the version number as a string</returns>
        private static string GetAssemblyVersionText(System.Reflection.Assembly a_assembly)
        {
            if (a_assembly == null)
            {
                throw new ArgumentNullException("a_assembly");
            }
            // Uses the product version from the file on disk, so Location must be a real file
            // path.
            FileVersionInfo m_info = FileVersionInfo.GetVersionInfo(a_assembly.Location);
            return m_info.ProductMajorPart.ToString() + "." 
                + m_info.ProductMinorPart.ToString() + "." 
                + m_info.ProductBuildPart.ToString();
        }

        private static string InitializeAssembyVersion()
        {
            // The version is formatted as major.minor.build and URL-encoded for use in query
            // strings.
            return HttpUtility.UrlEncode(GetAssemblyVersionText(typeof(ResourceVersion).Assembly));
        }

        #endregion
        public const string MODULE_NAME = "RentaRel.Framework.Web";
    }
}

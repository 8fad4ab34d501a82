/*
 * Describes one script or style resource and turns it into a versioned URL under the application
 * path. The Path setter normalises the value, either splitting off a dll= assembly suffix or
 * adding a lang query for the language script. ToString then adds dll and v parameters. Assembly
 * falls back to the module name, and Version falls back to that assembly's version when unset.
 */
using System;
using System.Threading;
using System.Web;

namespace RentaRel.Framework.Web.Core.WebControls
{
    public class ResourcePathItem
    {
        private string m_Path;
        private string m_Assembly;
        private string m_Version;
        public int Position { get; set; }
        public string Path 
        {
            get
            {
                return m_Path;
            }
            set
            {
                // The language script keeps any existing query and gets the thread's UI language
                // appended, so Script/Language/Language.js becomes
                // Script/Language/Language.js?lang=en.
                if (value.EndsWith("Script/Language/Language.js", StringComparison.Ordinal))
                    m_Path = string.Format(value.Contains("?") ? "{0}&lang={1}" : "{0}?lang={1}", value, Thread.CurrentThread.CurrentUICulture.TwoLetterISOLanguageName);
                else
                {
                    string[] m_arrSeparators = new string[] { "?dll=", "&dll=" };
                    string[] m_arrValues = value.Split(m_arrSeparators, StringSplitOptions.None);
                    if (m_arrValues.Length > 1)
                        m_Assembly = m_arrValues[1];
                    m_Path = m_arrValues[0];
                }

                // Leading slashes collapse to one, so "//js/a.js" and "js/a.js" both become
                // "/js/a.js".
                m_Path = string.Format("/{0}", m_Path.TrimStart(new char[] { '/' }));
            }
        }

        /// <summary>
        /// Biblioteka z której pochodzi zasób
        /// </summary>
        public string Assembly
        {
            get 
            {
                if (m_Assembly == null)
                    return ResourceVersion.MODULE_NAME;
                return m_Assembly;
            }
            set { m_Assembly = value; }
        }

        /// <summary>
        /// Wersja zasobu - wykorzystywane w parametrze Url
        /// </summary>
        public string Version
        {
            get
            {
                if (m_Version == null && !String.IsNullOrEmpty(Assembly))
                    return WebUtility.GetAssembly(Assembly).Version;
                return m_Version;
            }
            set { m_Version = value; }
        }

        public ResourcePathItem() { }

        public ResourcePathItem(string a_strPath)
            : this(a_strPath, null) { }

        public ResourcePathItem(string a_strPath, string a_strAssembly)
        {
            // Path is set after Assembly, so a dll= part inside the path replaces the assembly
            // argument.
            Assembly = a_strAssembly;
            Path = a_strPath;
        }

        public override string ToString()
        {
            string m_strVersion = string.Empty;
            if (!string.IsNullOrEmpty(Version))
                m_strVersion = string.Format("&v={0}", Version);

            string m_strAssembly = string.Empty;
            if (!string.IsNullOrEmpty(Assembly))
                m_strAssembly = string.Format("&dll={0}", Assembly);

            // Example: Path /js/a.js, Assembly Lib, Version 1.2.3, application path /app and
            // MapCssFolder returning the path unchanged give /app/js/a.js?dll=Lib&v=1.2.3. A root
            // application path "/" trims to nothing.
            string m_strPath = WebUtility.MapCssFolder(Path, WebUtility.GetAssembly(Assembly).CssFolder);
            // When Path already has a query, dll and v are appended with '&'. In both branches a
            // trailing '?' left with neither assembly nor version is trimmed off.
            if (Path.Contains("?"))
                return string.Format("{3}/{0}{1}{2}", m_strPath.TrimStart(new char[] { '/' }), m_strAssembly, m_strVersion, HttpContext.Current.Request.ApplicationPath.TrimEnd(new char[] { '/' })).TrimEnd(new char[] { '?' });
            else
                return string.Format("{3}/{0}?{1}{2}", m_strPath.TrimStart(new char[] { '/' }), m_strAssembly.TrimStart(new char[] { '&' }), m_strVersion, HttpContext.Current.Request.ApplicationPath.TrimEnd(new char[] { '/' })).TrimEnd(new char[] { '?' });
        }
    }
}

/*
 * Holds per-assembly resource settings used to build CSS and content paths, and parses CSS file
 * references that are declared as class attributes. In AssemblyConfig, an optional process-wide
 * resolver can override the CSS folders. Without one, CssFolder falls back to the folder supplied
 * by the assembly's own ICssFolder instance.
 */
namespace RentaRel.Framework.Web.Core.WebControls
{
    using System;
    using System.Collections.ObjectModel;
    using System.ComponentModel;
    using System.Reflection;

    public class AssemblyConfig
    {
        /// <summary>
        /// Static and shared by all instances; while it is null, CssFolder uses DynamicCssFolder
        /// alone and LocalCssFolder is empty.
        /// </summary>
        public static IAssemblyConfigFolderResolver AssemblyConfigFolderResolver;

        public Assembly Assembly { get; set; }

        public String Version { get; set; }

        [DefaultValue("")]
        public String CssFolder
        {
            get
            {
                // The resolver receives the assembly name and this folder as a fallback. Assembly
                // must be set once a resolver is registered, or Assembly.FullName throws.
                String strCssFolder = DynamicCssFolder != null ? DynamicCssFolder.CssFolder : String.Empty;

                if (AssemblyConfigFolderResolver == null)
                    return strCssFolder;
                else
                    return AssemblyConfigFolderResolver.CssFolder(Assembly.FullName, strCssFolder);
            }
        }

        public ICssFolder DynamicCssFolder { get; set; }

        public String LocalCssFolder
        {
            get
            {

                if (AssemblyConfigFolderResolver == null)
                    return String.Empty;
                else
                    return AssemblyConfigFolderResolver.LocalCssFolder(Assembly.FullName);
            }
            // Assignments are ignored; the value always comes from the resolver.
            set { /*dont use*/ }
        }

        public String ReleaseContentFolder { get; set; }

        public DateTime AssemblyLastModified { get; set; }
    }

    [AttributeUsage(AttributeTargets.Class, AllowMultiple = true)]
    public sealed class CSSFileAttribute : Attribute
    {
        Collection<ResourcePathItem> m_Path = new Collection<ResourcePathItem>();

        public CSSFileAttribute(params String[] a_strValue)
        {
            foreach (String path in a_strValue)
            {
                // "a.css?dll=Lib" gives the path "a.css" and the assembly "Lib"; text after a
                // second marker is dropped.
                String[] data = path.Split(new[] { "?dll=", "&dll=" }, StringSplitOptions.None);
                ResourcePathItem a_path = new ResourcePathItem(data[0]);
                if (data.Length > 1)
                {
                    a_path.Assembly = data[1];
                }
                m_Path.Add(a_path);
            }
        }

        public Collection<ResourcePathItem> Path
        {
            get { return m_Path; }
        }
    }

}

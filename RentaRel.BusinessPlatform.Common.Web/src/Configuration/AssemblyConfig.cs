using System;
using System.ComponentModel;
using System.Reflection;

namespace RentaRel.BusinessPlatform.Common.Web.Configuration
{
    /// <summary>
    /// Klasa definuje konfigurację dla pojedynczego zbioru (assembly).
    /// </summary>
    public class AssemblyConfig
    {
        /// <summary>
        /// Static and shared by every assembly config; when it is null, the folder values come from
        /// this object alone.
        /// </summary>
        public static IAssemblyConfigFolderResolver AssemblyConfigFolderResolver;

        /// <summary>
        /// Właściwość przechowuje instancje obiektu assembly.
        /// </summary>
        public Assembly Assembly { get; set; }


        /// <summary>
        /// Wersja zasobów wynikowych: css, js, ico, img
        /// </summary>
        public string Version { get; set; }

        /// <summary>
        /// Właściwość przechowuje adres dotyczący folderu ze stylami na serwerze.
        /// Jest to folder, w którym znajdują się style dotyczące kontrolek z danego assembly.
        /// </summary>
        [DefaultValue("")]
        public string CssFolder
        {
            get
            {
                // With no dynamic source the base value is an empty string.
                var cssFolder = this.DynamicCssFolder != null ? this.DynamicCssFolder.CssFolder : string.Empty;
                // The resolver may replace the folder; it gets the assembly name and the default
                // folder.
                return AssemblyConfigFolderResolver == null ? cssFolder : AssemblyConfigFolderResolver.CssFolder(Assembly.FullName, cssFolder);
            }
            // No set
        }

        public ICssFolder DynamicCssFolder { get; set; }


        /// <summary>
        /// Właściwość przechowuje lokalny adres dotyczący folderu ze stylami na serwerze.
        /// </summary>
        public string LocalCssFolder
        {
            get
            {
                // Without a resolver the value is empty; anything assigned to this property is
                // thrown away.
                return AssemblyConfigFolderResolver == null ? string.Empty : AssemblyConfigFolderResolver.LocalCssFolder(Assembly.FullName);
            }
            set
            {
            }
        }

        /// <summary>
        /// Właściwość przechowuje adres dotyczący folderu z plikami z pobranymi ze środowiska produkcyjnego.
        /// Jest to folder, w którym znajdują się pobrane pliki wynikowe dotyczące kontrolek z danego assembly.
        /// </summary>
        public string ReleaseContentFolder { get; set; }

        /// <summary>
        /// Właściwość przechowuje datę ostatniej modyfikacji assembly. Data umożliwi sprawdzenie czy mamy
        /// najaktulniejszą wersję assembly.
        /// </summary>
        public DateTime AssemblyLastModified { get; set; }
    }
}

using System;
using System.Web;

namespace RentaRel.Framework.Web.Core.WebControls
{
    /// <summary>
    /// Facts about the client browser and the messages shown when it falls short.
    /// </summary>
    public interface IBrowserInfo: IBrowserInfoMethod
    {
        /// <summary>
        /// Type of browser: IE, Firefox, Chrome, Safari, Opera
        /// </summary>
        BrowserType BrowserType { get; }

        /// <summary>
        /// Version
        /// </summary>
        string Version { get; }

        /// <summary>
        /// Major Version
        /// </summary>
        int Major { get; }

        /// <summary>
        /// Minor Version
        /// </summary>
        double Minor { get; }

        /// <summary>
        /// JavaScript enabled
        /// </summary>
        bool JavaScript { get; }

        /// <summary>
        /// Cookie Enabled
        /// </summary>
        bool Cookie { get; }

        /// <summary>
        /// Has Required Version
        /// </summary>
        bool HasRequiredVersion { get; }

        /// <summary>
        /// Has recomended version
        /// </summary>
        bool HasRecomendedVersion { get; }

        /// <summary>
        /// Shown when the browser is below the required version.
        /// </summary>
        string MsgBadBrowser { get; set; }

        string MsgRecommendedBrowsers { get; set; }

        /// <summary>
        /// Shown when JavaScript or cookies must be turned on.
        /// </summary>
        string MsgEnableRequired { get; set; }
    }
}

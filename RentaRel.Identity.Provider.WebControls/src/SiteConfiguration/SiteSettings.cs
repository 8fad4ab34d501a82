using System;
using System.Configuration;
using System.Web;

namespace RentaRel.Identity.Provider.WebControls.SiteConfiguration
{
    /// <summary>
    /// Settings of the hosting site: the base address relative menu links are resolved against, from the
    /// appSetting "GuiBaseAddress", else the application root of the current request.
    /// </summary>
    public sealed class SiteSettings
    {
        public static SiteSettings Instance { get; } = new SiteSettings();

        public Uri GuiBaseAddress
        {
            get
            {
                var address = ConfigurationManager.AppSettings["GuiBaseAddress"];
                if (string.IsNullOrEmpty(address))
                {
                    var request = HttpContext.Current.Request;
                    address = request.Url.GetLeftPart(UriPartial.Authority) + request.ApplicationPath.TrimEnd('/') + "/";
                }
                return new Uri(address);
            }
        }
    }
}

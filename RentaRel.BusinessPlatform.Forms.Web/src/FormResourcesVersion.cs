/*
 * Supplies the platform's VBPVersion string as the version for form resources.
 */
using RentaRel.BusinessPlatform.Common.Web.Configuration;
using RentaRel.BusinessPlatform.Core;

namespace RentaRel.BusinessPlatform.Forms.Web
{
    public class FormResourcesVersion : IResourceVersion
    {
        public string Version => PlatformVersion.VBPVersion;
    }
}
